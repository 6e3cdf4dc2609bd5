namespace HidBootloader
{
} // namespace HidBootloader
