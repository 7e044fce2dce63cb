/*
 * Declares an internal callback taking one object state argument, usable only inside this
 * assembly.
 */
namespace Soltanix.Mobile.Core.Services
{
    internal delegate void TimerCallback(object state);
}
