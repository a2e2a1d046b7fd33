/*
 * A pooled map button that carries a FastTravelPoint and raises Clicked with itself when pressed;
 * the pool hooks show it on restore and hide it on free.
 */
using Beldavik.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Beldavik.UI
{
	[RequireComponent(typeof(Button))]
	public class UIFastTravelPoint : MonoBehaviour, IPoolable<UIFastTravelPoint>
	{
		public event UnityAction<UIFastTravelPoint> Expired;
		public event UnityAction<UIFastTravelPoint> Clicked;

		public FastTravelPoint FastTravelPoint { get; set; }
		
		void Awake()
		{
			Button button = GetComponent<Button>();
			// The null check means clicks are ignored while nothing subscribes.
			button.onClick.AddListener(() => { if(Clicked != null){ Clicked(this); } });			
			FastTravelPoint = null;
		}

		public void OnPooledInstanceCreated()
		{
		}
		
		public void OnPooledInstanceRestored()
		{
			gameObject.SetActive(true);
		}
		
		public void OnPooledInstanceFreed()
		{
			gameObject.SetActive(false);
		}
	}
}
