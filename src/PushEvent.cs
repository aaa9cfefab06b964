/// <summary>
/// Imported by AdsEvent and AndroidCallback; nothing in it is used.
/// </summary>
namespace PushEvent
{
}
