/*
 * Declares a disposable camera abstraction that hands out Picture values through Latest.
 */
namespace Cardinal.Core;

public interface ICamera : IDisposable
{
    Picture Latest();
}
