/*
 * Declares playback of an audio file named by a string, in two forms.
 */
namespace BELMEZA.Scan.Interfaces
{
  public interface IAudio
  {
    void PlayAudioFile(string audioFileName);
    void PlayAudioFileAsync(string audioFileName);
  }
}
