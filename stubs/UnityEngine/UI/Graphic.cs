// Stand-in for UnityEngine.UI.Graphic (Unity UI): the scripts import UnityEngine.UI but use none of it (the game's GUI is Daikon Forge); this type only makes the namespace exist.
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
	}
}
