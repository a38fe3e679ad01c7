// Stand-in for UnityEngine.Video (Unity engine): the player holds its clip and state; shows nothing.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }
    }

    public sealed class VideoClip : Object
    {
        /// <summary>In seconds; a blank clip has none, so what waits for its end goes on at once.</summary>
        public double length { get; }
    }
}
