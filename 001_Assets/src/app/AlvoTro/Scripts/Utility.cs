// The namespace the title and training screens import (using Ballance;). Their alias lines
// (using Utility = Ballance.Utility;) stay commented: an alias named Utility cannot stand beside the game's global
// Utility (CS0576), so they call the global one, and this class holds nothing.
namespace Ballance
{
	public static class Utility
	{
	}
}
