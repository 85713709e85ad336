// Stand-in for the Kakera (Unimgpicker) plugin: the game only names its namespace.
namespace Kakera
{
	class Unimgpicker { }
}
