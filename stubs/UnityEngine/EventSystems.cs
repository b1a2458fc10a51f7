// Stand-in for the Unity engine: the UI event system's base types as the project names them.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface ICancelHandler : IEventSystemHandler
    {
    }
}
