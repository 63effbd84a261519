// Stand-in for Silverlight (assembly attributes): the host and the tests reach the stand-in's
// internal hooks (input event arguments, Keyboard.Modifiers, the clock) as the plug-in would.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SilverlightHost")]
[assembly: InternalsVisibleTo("Torrotec.Tests")]
