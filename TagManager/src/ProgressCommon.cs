/*
 * Delegate types for progress, result and status events, each with its matching event-args type.
 */
namespace TagManager
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
    public delegate void ResultEventHandler(object sender, ResultEventArgs e);
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
}
