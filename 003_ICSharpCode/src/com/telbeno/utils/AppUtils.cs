/*
 * Small process helpers: a random enum pick, command-line lookups and running an action on the
 * caller's synchronization context.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace com.telbeno.utils
{
    public static class AppUtils
    {
        private static Random rand = new Random();

        public static T getRandomEnumValue<T>()
        {
            var v = Enum.GetValues(typeof(T));
            return (T)v.GetValue(rand.Next(0, v.Length));
        }

        public static string? getCommandLineArgumentValue(string? arg)
        {
            var args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // Exact, case-sensitive match that returns the following token, so "-port 80" with
                // "-port" gives "80"; a flag in last place gives null.
                if (args[i] == arg && (i < args.Length - 1))
                {
                    return args[i + 1];
                }
            }

            return null;
        }

        public static bool checkCommandLineArgumentPresence(string arg)
        {
            var args = Environment.GetCommandLineArgs();
            return args.Contains(arg);
        }

        public static void ExecuteInMainContext(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                // Send blocks until the action ends on the context; without a context the action
                // goes to the thread pool and this returns at once.
                context.Send(_ => action(), null);
            }
            else
                Task.Factory.StartNew(action);
        }
    }
}
