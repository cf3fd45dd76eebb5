// Stand-in for the engine's UI event system (UnityEngine.EventSystems): the current EventSystem and the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        // The object last clicked or selected; a test sets it as a click would.
        public GameObject currentSelectedGameObject { get; set; }

        private void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
