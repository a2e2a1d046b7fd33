using UnityEngine;
using RootMotion.FinalIK;

public class PlayerIKController : MonoBehaviour {

	[SerializeField] public bool m_enableFootIK;
	private BipedIK bipedIK;
	public float Delay = 0.2f;

	private void Start() {
		var playerClassManager = GetComponent<PlayerClassManager>();
	}


	/// <summary>
	/// The grounder is switched at once, while the biped IK is switched only after Delay seconds.
	/// Both follow the m_enableFootIK setting.
	/// </summary>
	public void ConfigureFootIK(PlayerClass playerClass) {
		var grounderIK = playerClass.model.GetComponent<GrounderBipedIK>();
		if ( grounderIK != null ) {
			grounderIK.enabled = m_enableFootIK;
		}
		bipedIK = playerClass.model.GetComponent<BipedIK>();
		if ( bipedIK != null ) {
			Invoke("ActivateBipedIK", Delay);
		}
	}

	/// <summary>
	/// This runs through Invoke, so it uses whichever bipedIK the most recent ConfigureFootIK call
	/// stored, or none.
	/// </summary>
	private void ActivateBipedIK(){
		if ( bipedIK != null ) {
			bipedIK.enabled = m_enableFootIK;
		}
	}
}
