// Stands in for the Unity engine: a director's playable graph and its root playable, whose speed is kept but plays no part on the stand-in's clock.
namespace UnityEngine.Playables
{
    public partial class PlayableDirector
    {
        private double rootSpeed = 1d;

        public PlayableGraph playableGraph => new PlayableGraph(this);
    }

    public readonly struct PlayableGraph
    {
        private readonly PlayableDirector director;

        internal PlayableGraph(PlayableDirector director)
        {
            this.director = director;
        }

        /// <summary>
        /// The graph is built once the director has started playing.
        /// </summary>
        public bool IsValid() => director != null && director.state == PlayState.Playing;

        public Playable GetRootPlayable(int index) => new Playable(director);
    }

    public readonly struct Playable
    {
        private readonly PlayableDirector director;

        internal Playable(PlayableDirector director)
        {
            this.director = director;
        }

        public void SetSpeed(double value) => director.SetRootSpeed(value);

        public double GetSpeed() => director.GetRootSpeed();
    }

    public partial class PlayableDirector
    {
        internal void SetRootSpeed(double value) => rootSpeed = value;

        internal double GetRootSpeed() => rootSpeed;
    }
}
