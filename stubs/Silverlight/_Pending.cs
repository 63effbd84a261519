// Stand-in placeholders: each type here is moved to its own file, written for real, by its owner.
using System.Collections.Generic;

namespace System.Windows
{
}
namespace System.Windows.Media
{
}
