/*
 * Screen that adds its start-button listener while enabled, and on each pointer press checks the
 * name of the object under the pointer.
 */
namespace RalteLor{
	using UnityEngine;
	using UnityEngine.UI;

	using UnityEngine.EventSystems;

	using DG.Tweening;
	using com.belvaro;

	public class VsAiUI : UiScreen, IPointerDownHandler{

		[SerializeField] Button m_startButton;

		public VsAiUI(){

		}

		void OnEnable()
		{
			// The listener is added on enable and removed on disable, so enabling the screen again
			// does not attach a second copy.
			m_startButton.onClick.AddListener(OnStartButtonClick);
		}

		void OnDisable()
		{
			m_startButton.onClick.RemoveListener(OnStartButtonClick);
		}

		void OnStartButtonClick()
		{
		}

		public void OnPointerDown(PointerEventData data)
		{
			if(data.pointerCurrentRaycast.gameObject.name == "easy"){

			}else if(data.pointerCurrentRaycast.gameObject.name == "medium"){
			
			}else if(data.pointerCurrentRaycast.gameObject.name == "hard"){
			
			}else if(data.pointerCurrentRaycast.gameObject.name == "gambits"){
				
			}else{
				return;
			}
		}

	}
}
