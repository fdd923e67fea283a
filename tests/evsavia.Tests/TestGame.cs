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

        // Actor field numbers as calc and if operands name them (asm_getactpal).
        public const int Put = 2, X = 3, Y = 4, Z = 5, Sprite = 6, VelX = 8, VelY = 9, HitX = 13, HitY = 14, Hp = 15, Zoom = 17,
            Tmp1 = 21, Score = 22, RadX = 23, RadY = 24, Tmp2 = 27, Tmp4 = 42, Pal = 45, Toumei = 46, Kaiten = 47, ActorColor = 51;

        // Makes an idle actor in a group and sets its fields (field number, value) through kind 15.
        public static string Make(int group, params (int field, int value)[] fields) => MakeAt("idle", group, fields);

        public static string MakeAt(string start, int group, params (int field, int value)[] fields) =>
            $"6, {group}, @{start} " + string.Concat(fields.Select(f => $"9, 15, {f.field}, 4, 11, {f.value} "));

        // A script loop that runs one meirei2 command a frame.
        public static string Loop(string name, int command, int sub) => $"{name}: 39, {command}, {sub}    1, 1    4, @{name} ";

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
