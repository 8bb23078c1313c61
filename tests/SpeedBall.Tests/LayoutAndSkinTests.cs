/*
 * Checks LayoutManager's panel sizes for each pattern and screen size, and SkinManager's
 * notifications to ISkin listeners. The skin test changes the skin on the shared AppContext and
 * restores the old one in its finally block.
 */
using System.Collections.Generic;
using System.Windows;
using SpeedBall.Common;
using Xunit;

namespace SpeedBall.Tests
{
    public class LayoutAndSkinTests
    {
        [Fact]
        public void PanelSizesFollowPatternAndScreen()
        {
            var layout = new LayoutManager(new Size(1920, 1080));
            Assert.False(layout.IsSmallStyle);
            // At 1920x1080 the Ball pattern gets 400x570, Normal and Suspend share a size and
            // Widget is taller.
            Assert.Equal(new Size(400, 570), layout.GetDefaultSize_TextSearchView(EmUIPattern.Ball));
            Assert.Equal(layout.GetDefaultSize_TextSearchView(EmUIPattern.Normal), layout.GetDefaultSize_TextSearchView(EmUIPattern.Suspend));
            Assert.True(layout.GetDefaultSize_TextSearchView(EmUIPattern.Widget).Height > 570);

            var changes = new List<Size>();
            layout.OnScreenSizeChanged += (old, now) => changes.Add(old);
            // Setting the same size twice raises OnScreenSizeChanged once, carrying the size being
            // replaced.
            layout.SetScreenSize(new Size(1366, 768));
            layout.SetScreenSize(new Size(1366, 768));

            Assert.Equal(new[] { new Size(1920, 1080) }, changes);
            // At 1366x768 the small style applies and the panels shrink.
            Assert.True(layout.IsSmallStyle);
            Assert.True(layout.GetDefaultSize_TextSearchView(EmUIPattern.Ball).Height < 570);
            Assert.True(layout.GetDefaultSize_MessageView().Height < new LayoutManager(new Size(1920, 1080)).GetDefaultSize_MessageView().Height);
        }

        /// <summary>
        /// Records every skin it is told about, in order.
        /// </summary>
        private class Listener : ISkin
        {
            public readonly List<EmSkin> Seen = new List<EmSkin>();

            public void OnSkinChanged(EmSkin skin)
            {
                Seen.Add(skin);
            }
        }

        [Fact]
        public void ListenersHearTheSkinOnRegisteringThenLightStyleAndPatternChangesOnce()
        {
            var skins = new SkinManager();
            var stays = new Listener();
            var leaves = new Listener();
            AppContext ctx = AppContext.GetInstance();
            EmSkin before = ctx.CurrentSkin;
            try
            {
                ctx.CurrentSkin = EmSkin.Cloud;
                skins.UpdateLightStyle();
                // Registering calls the listener at once with the current skin; registering the
                // same listener again adds no second call.
                skins.RegistListen(stays);
                skins.RegistListen(stays);
                skins.RegistListen(leaves);
                // The removed listener keeps the one call from its registration and hears nothing
                // afterwards.
                skins.UnRegistListen(leaves);
                Assert.Equal(new List<EmSkin> { EmSkin.Cloud }, stays.Seen);

                ctx.CurrentSkin = EmSkin.Rescuer;
                skins.UpdateLightStyle();
                // Rescuer gives the dark style; the repeated update with no skin change adds no
                // call.
                Assert.Equal(EmLightStyle.Dark, ctx.CurLightStyle);
                skins.UpdateLightStyle();
                Assert.Equal(new List<EmSkin> { EmSkin.Cloud, EmSkin.Rescuer }, stays.Seen);

                ctx.CurrentSkin = EmSkin.Cloud;
                skins.UpdateLightStyle();
                Assert.Equal(EmLightStyle.Light, ctx.CurLightStyle);
                // Changing back to Cloud, and then switching the pattern to Widget, each call the
                // listener with the current skin.
                skins.SwitchStyle(EmUIPattern.Widget);
                Assert.Equal(new List<EmSkin> { EmSkin.Cloud, EmSkin.Rescuer, EmSkin.Cloud, EmSkin.Cloud }, stays.Seen);
                Assert.Equal(new List<EmSkin> { EmSkin.Cloud }, leaves.Seen);
            }
            finally
            {
                ctx.CurrentSkin = before;
                skins.UpdateLightStyle();
            }
        }
    }
}
