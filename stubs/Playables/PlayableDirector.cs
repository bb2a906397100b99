// Stand-in for UnityEngine.Playables.PlayableDirector (Unity can't be had here): there are no timelines; Play does nothing.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        /// <summary>
        /// Empty here; Unity's Play starts the director's playable.
        /// </summary>
        public void Play() { }
    }
}
