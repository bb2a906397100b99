// Stand-in for UnityEngine.Playables.PlayableDirector (Unity can't be had here): Play only records that it played.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        internal int playCount;
        public void Play() => playCount++;
    }
}
