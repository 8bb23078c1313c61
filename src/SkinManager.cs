using System.Collections.Generic;

namespace SpeedBall
{
    /// <summary>
    /// Tells every registered ISkin when the skin, or the light style that follows it, changes.
    /// </summary>
    public class SkinManager
    {
        private static SkinManager _instance;

        private readonly List<ISkin> listeners = new List<ISkin>();

        public static SkinManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SkinManager();
            }
            return _instance;
        }

        public void RegistListen(ISkin listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
                // A new listener starts with the current (saved) skin.
                listener.OnSkinChanged(AppContext.GetInstance().CurrentSkin);
            }
        }

        public void UnRegistListen(ISkin listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>Makes skin current, saves it and tells the listeners.</summary>
        public void ApplySkin(EmSkin skin)
        {
            AppContext ctx = AppContext.GetInstance();
            ctx.CurrentSkin = skin;
            EvritraBusiness.SkinSave(skin);
            ctx.CurLightStyle = LightStyleOf(skin);
            Notify();
        }

        /// <summary>The panels redraw for the pattern they switched to.</summary>
        public void SwitchStyle(EmUIPattern pattern)
        {
            Notify();
        }

        /// <summary>The light style follows the skin; the listeners are told when it changes.</summary>
        public void UpdateLightStyle()
        {
            AppContext ctx = AppContext.GetInstance();
            EmLightStyle style = LightStyleOf(ctx.CurrentSkin);
            if (style != ctx.CurLightStyle)
            {
                ctx.CurLightStyle = style;
                Notify();
            }
        }

        private static EmLightStyle LightStyleOf(EmSkin skin)
        {
            return skin == EmSkin.Normal || skin == EmSkin.Cloud ? EmLightStyle.Light : EmLightStyle.Dark;
        }

        private void Notify()
        {
            EmSkin skin = AppContext.GetInstance().CurrentSkin;
            foreach (ISkin listener in listeners.ToArray())
            {
                listener.OnSkinChanged(skin);
            }
        }
    }
}
