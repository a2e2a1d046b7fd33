namespace Beldavik.UI.Mobile
{
    using UnityEngine;

    /// <summary>
    /// UI script for the attack button.
    /// </summary>
    public class AttackButton : MonoBehaviour
    {
        /// <summary>
        /// Attack callback.
        /// </summary>
        public void Attack()
        {
            MobileInputAdapter.Attack();
        }

        /// <summary>
        /// Start attack callback.
        /// </summary>
        public void StartAttack()
        {
            MobileInputAdapter.StartAttack();
        }

        /// <summary>
        /// End attack callback.
        /// </summary>
        public void EndAttack()
        {
            MobileInputAdapter.EndAttack();
        }
    }
}
