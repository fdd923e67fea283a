using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evsavia.Tests
{
    // One Game1 for the whole run, created and driven on one thread, as MonoGame wants.
    public static class TestGame
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static Game1 game;

        // seqbuf as the constructor read it from Content/seqbuf.txt, before any test replaced it.
        public static int[] DefaultScript { get; private set; }

        static TestGame()
        {
            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action<Game1> test)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (game == null)
                        {
                            game = new Game1();
                            DefaultScript = game.Get<int[]>("seqbuf");
                        }
                        test(game);
                    }
                    catch (TargetInvocationException e)
                    {
                        error = e.InnerException;
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(this Game1 g, string field) => (T)typeof(Game1).GetField(field, Members).GetValue(g);

        public static void Set(this Game1 g, string field, object value) => typeof(Game1).GetField(field, Members).SetValue(g, value);

        public static object Call(this Game1 g, string method, params object[] args) => typeof(Game1).GetMethod(method, Members).Invoke(g, args);

        public static int[] Work(this Game1 g) => g.Get<int[]>("xna_workbuf");

        // Pixel p on screen as a script position: 16.16 fixed point plus the 4096-pixel offset.
        public static int P(int pixels) => 268435456 + pixels * 65536;

        // Loads a script through the game's own word reader and restarts the actors from word 0.
        public static void Script(this Game1 g, string source)
        {
            g.Set("seqbuf", g.Call("parse_int_words", Words(source)));
            g.Call("act_init");
        }

        public static void Frames(this Game1 g, int count)
        {
            for (int i = 0; i < count; i++)
            {
                g.RunOneFrame();
            }
        }

        // Writes a test script as the game's word text: "name:" marks a place and "@name" stands
        // for its byte offset (word index * 4), as script jump operands take them.
        private static string Words(string source)
        {
            var words = new List<string>();
            var labels = new Dictionary<string, int>();
            foreach (string token in source.Split(new[] { ' ', ',', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.EndsWith(":"))
                {
                    labels[token.TrimEnd(':')] = words.Count;
                }
                else
                {
                    words.Add(token);
                }
            }
            return string.Join(", ", words.Select(w => w.StartsWith("@") ? (labels[w.Substring(1)] * 4).ToString() : w));
        }
    }
}
