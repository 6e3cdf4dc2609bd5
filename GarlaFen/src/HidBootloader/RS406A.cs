using System.Runtime.CompilerServices;

namespace HidBootloader
{
} // namespace HidBootloader
