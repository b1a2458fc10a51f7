// Stand-in for the Unity engine: the UI event system's base types as the project names them.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public bool used;

        public void Use()
        {
            used = true;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
