/*
 * Contract for a platform service that plays an audio file named by a string.
 */
namespace CalraNex
{
    public interface IAudio
    {
        void PlayAudioFile(string fileName);

    }

}
