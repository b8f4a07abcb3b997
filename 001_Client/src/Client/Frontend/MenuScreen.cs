using UnityEngine;
using UnityEngine.EventSystems;

namespace Client.Frontend
{
    /// <summary>
    /// One screen of a menu, shown and hidden by MenuScreenManager. Overrides call the base.
    /// </summary>
    public class MenuScreen : MonoBehaviour
    {
        /// <summary>
        /// The control that has the focus when the screen is shown.
        /// </summary>
        public GameObject FirstSelected;

        public virtual void OnTransitionIn()
        {
            gameObject.SetActive(true);
            if (FirstSelected != null && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(FirstSelected);
        }

        public virtual void OnTransitionOut()
        {
            gameObject.SetActive(false);
        }
    }
}
