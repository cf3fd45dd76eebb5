// Stand-in for the EasyButtons editor plug-in: the [Button] attribute that shows a method as an inspector button.
namespace EasyButtons
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class ButtonAttribute : System.Attribute
    {
    }
}
