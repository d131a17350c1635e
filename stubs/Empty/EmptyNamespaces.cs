// Stand-in for NaughtyAttributes, Dialogic and BuildArmMenu: the scripts import these namespaces but use nothing from them.
// A namespace exists in an assembly only through a type in it, hence one internal marker each.
namespace NaughtyAttributes
{
    internal static class Marker
    {
    }
}

namespace Dialogic.Characters
{
    internal static class Marker
    {
    }
}

namespace BuildArmMenu
{
    internal static class Marker
    {
    }
}
