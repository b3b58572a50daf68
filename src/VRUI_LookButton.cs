using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VRUI
{
    /// <summary>
    /// Gaze button: while the pointer rests on it, LookCounter rises from 0 to 1 over LookTime
    /// seconds, and OnLookComplete fires once when it reaches 1. When the gaze leaves, the counter
    /// drops back to 0.
    /// </summary>
    public class VRUI_LookButton : MonoBehaviour, IGvrPointerHoverHandler
    {
        [Range(0.1f, 10)]
        public float LookTime = 2;
        [HideInInspector]
        public float LookCounter;

        [Tooltip("Called every frame that the button's LookCounter changes. Useful for animating look progress")]
        public UnityFloatEvent OnLookValueChanged;
        public UnityEvent OnLookComplete;

        private bool hovered;

        public void OnGvrPointerHover(PointerEventData eventData)
        {
            hovered = true;
        }

        void Update()
        {
            float previous = LookCounter;
            LookCounter = hovered ? Mathf.Clamp01(LookCounter + Time.deltaTime / LookTime) : 0;
            hovered = false;
            if (LookCounter == previous)
            {
                return;
            }
            OnLookValueChanged.Invoke(LookCounter);
            if (LookCounter >= 1)
            {
                OnLookComplete.Invoke();
            }
        }
    }
}
