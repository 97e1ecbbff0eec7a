// Stands in for the EventInput library (character input for XNA games), which no package
// registry serves. It raises CharEntered for each character typed into the game's window, so the
// game can take typed text (level and replay names). It hooks the window's Windows Forms KeyPress
// event, which gives the typed character after keyboard layout, Shift and repeats are applied.
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace EventInput
{
    public delegate void CharEnteredHandler(object sender, CharacterEventArgs e);

    public class CharacterEventArgs : EventArgs
    {
        private readonly char character;

        public CharacterEventArgs(char character)
        {
            this.character = character;
        }

        public char Character
        {
            get { return character; }
        }
    }

    public static class EventInput
    {
        /// <summary>
        /// Raised on the window's thread for every typed character, including '\b' for Backspace
        /// and '\r' for Enter.
        /// </summary>
        public static event CharEnteredHandler CharEntered;

        private static Control control;

        /// <summary>
        /// Starts listening to the given game window. Calling it again for the same window does
        /// nothing; a new window replaces the old one.
        /// </summary>
        public static void Initialize(GameWindow window)
        {
            Control newcontrol = Control.FromHandle(window.Handle);
            if (newcontrol == null)
                throw new InvalidOperationException("The game window has no Windows Forms control.");
            if (newcontrol == control)
                return;
            if (control != null)
                control.KeyPress -= OnKeyPress;
            control = newcontrol;
            // A form sees the keys first even when one of its child controls has the focus.
            if (control is Form)
                (control as Form).KeyPreview = true;
            control.KeyPress += OnKeyPress;
        }

        private static void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            CharEnteredHandler handler = CharEntered;
            if (handler != null)
                handler(sender, new CharacterEventArgs(e.KeyChar));
        }
    }
}
