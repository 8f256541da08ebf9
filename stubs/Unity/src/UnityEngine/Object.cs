// Stands in for the Unity engine: the base of everything in a scene.
namespace UnityEngine
{
    public partial class Object
    {
        public string name { get; set; }

        internal bool destroyed;

        /// <summary>
        /// As in the engine, the object goes at the end of the current frame (at once when no frame
        /// is running); a GameObject takes its components and children with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Engine.ScheduleDestroy(obj);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
