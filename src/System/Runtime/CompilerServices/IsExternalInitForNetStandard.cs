// So that we can make use of the new 'init' accessors in our code base and still
// support netstandard2.0 projects by declaring the internal init local only class.
// See: https://docs.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.isexternalinit
namespace System.Runtime.CompilerServices;

using System.ComponentModel;

/// <summary>
/// Declaring this type lets 'init' accessors compile on targets that do not provide it.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class IsExternalInit
{
}
