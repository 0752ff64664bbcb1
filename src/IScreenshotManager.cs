/*
 * Platform contract that captures the screen asynchronously and returns it as an image byte array.
 */
using System.Threading.Tasks;

namespace CalraNex
{
    public interface IScreenshotManager
    {
        Task<byte[]> CaptureAsync();

    }
}
