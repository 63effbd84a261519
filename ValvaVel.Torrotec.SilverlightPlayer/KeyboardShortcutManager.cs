/*
 * Maps key combinations to actions. Every SetShortcut overload leads to the four-argument Action
 * version, which stores the action in a dictionary keyed by KeyboardTrigger. Execute rebuilds a
 * trigger from a key press and runs the matching action. Overloads without a modifier use
 * ModifierKeys.None, and ICommand overloads wrap the command in an action that checks CanExecute
 * each time the key is pressed.
 */
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;

namespace ValvaVel.Torrotec.SilverlightPlayer
{
    public class KeyboardShortcutManager
    {
        /// <summary>
        /// Lookup key. Default struct equality compares all three fields, so a trigger matches only
        /// the exact modifiers, key and event. Without an event, KeyDown is meant.
        /// </summary>
        public struct KeyboardTrigger
        {
            ModifierKeys modifiers;
            Key key;
            KeyEvent keyEvent;

            /// <summary>
            /// Single-key triggers use no modifiers and KeyEvent.KeyDown.
            /// </summary>
            public KeyboardTrigger(Key key) : this(ModifierKeys.None, key, KeyEvent.KeyDown)
            {

            }

            public KeyboardTrigger(Key key, KeyEvent keyEvent) : this(ModifierKeys.None, key, keyEvent)
            {

            }

            public KeyboardTrigger(ModifierKeys modifiers, Key key, KeyEvent keyEvent)
            {
                this.modifiers = modifiers;
                this.key = key;
                this.keyEvent = keyEvent;
            }

            public ModifierKeys Modifiers { get { return modifiers; } }

            public Key Key { get { return key; } }

            public KeyEvent KeyEvent { get { return keyEvent; } }

            /// <summary>
            /// Formats the trigger as modifiers plus key, such as [Control+Left]. The key event is
            /// left out, so two triggers that differ only in their event print the same.
            /// </summary>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("[");
                if (modifiers != ModifierKeys.None)
                {
                    stringBuilder.Append(modifiers.ToString());
                    stringBuilder.Append("+");
                }
                stringBuilder.Append(key.ToString());
                stringBuilder.Append("]");
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Holds one action per trigger; registering the same trigger again overwrites the earlier
        /// action.
        /// </summary>
        IDictionary<KeyboardTrigger, Action> KeyboardShortcuts = new Dictionary<KeyboardTrigger, Action>();

        public KeyboardShortcutManager()
        {
            
        }

        public void SetShortcut(Key key, Action action)
        {
            SetShortcut(ModifierKeys.None, key, action);
        }

        public void SetShortcut(Key key, KeyEvent keyEvent, Action action)
        {
            SetShortcut(ModifierKeys.None, key, keyEvent, action);
        }

        public void SetShortcut(ModifierKeys modifiers, Key key, Action action)
        {
            SetShortcut(modifiers, key, KeyEvent.KeyDown, action);
        }

        public void SetShortcut(ModifierKeys modifiers, Key key, KeyEvent keyEvent, Action action)
        {
            KeyboardShortcuts[new KeyboardTrigger(modifiers, key, keyEvent)] = action;
        }

        public void SetShortcut(Key key, ICommand command)
        {
            SetShortcut(ModifierKeys.None, key, KeyEvent.KeyDown, command);
        }

        public void SetShortcut(Key key, KeyEvent keyEvent, ICommand command)
        {
            SetShortcut(ModifierKeys.None, key, keyEvent, command);
        }

        public void SetShortcut(ModifierKeys modifiers, Key key, ICommand command)
        {
            SetShortcut(modifiers, key, KeyEvent.KeyDown, command);
        }

        public void SetShortcut(ModifierKeys modifiers, Key key, KeyEvent keyEvent, ICommand command)
        {
            // CanExecute(null) is checked each time the key fires, not at registration, so a
            // command that is disabled now can still run later. A false result skips the command
            // without any notice.
            SetShortcut(modifiers, key, keyEvent, () =>
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            });
        }

        public void Execute(ModifierKeys modifiers, Key key, KeyEvent keyEvent)
        {
            KeyboardTrigger keyboardShortcut = new KeyboardTrigger(modifiers, key, keyEvent);
            // Combinations with no registered trigger do nothing. Modifiers must match exactly, so
            // Control+Shift+Left does not fire a Control+Left shortcut.
            if (KeyboardShortcuts.ContainsKey(keyboardShortcut))
            {
                KeyboardShortcuts[keyboardShortcut]();
            }
        }
    }
}
