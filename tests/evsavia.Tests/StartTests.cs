/*
 * Checks that one start-up pass loads every asset and runs the default script. The script is
 * stored in seqbuf, act_init is called and three frames are stepped. The test then checks the
 * 1280×720 back buffer, all textures, the yurayura effect's DisplacementScroll parameter, every
 * sound effect and the listed songs.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace evsavia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsEveryAssetAndRunsTheDefaultScript()
        {
            TestGame.Run(g =>
            {
                g.Set("seqbuf", TestGame.DefaultScript);
                g.Call("act_init");
                g.Frames(3);

                Assert.Equal(1280, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.All(g.Get<Texture2D[]>("texture"), t => Assert.NotNull(t));
                Assert.NotNull(g.Get<Texture2D>("yurayuraTexture"));
                Assert.NotNull(g.Get<Effect>("yurayuraEffect").Parameters["DisplacementScroll"]);
                // Reflection collects every non-public instance field of type SoundEffect, so
                // adding or removing one changes the expected count of 29.
                var sounds = typeof(Game1).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(SoundEffect)).ToList();
                Assert.Equal(29, sounds.Count);
                Assert.All(sounds, f => Assert.NotNull(f.GetValue(g)));
                // Range(2, 9) yields 2 to 10, which the 00 format turns into bgm_stage02 through
                // bgm_stage10.
                foreach (string song in new[] { "bgm_Aldehyde", "r_anime_flying", "mp3_end" }.Concat(Enumerable.Range(2, 9).Select(i => $"bgm_stage{i:00}")))
                {
                    Assert.NotNull(g.Content.Load<Song>(song));
                }

                // The default script's root actor in slot 1 has made its mover, number and string.
                Assert.Equal(1, g.aact[1].kind);
                Assert.Equal(4, g.Work()[1]);
                Assert.Equal(new[] { 1, 4096, 4094 }, new[] { g.aact[2].sprite, g.aact[3].sprite, g.aact[4].sprite });
            });
        }
    }
}
