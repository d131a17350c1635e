// Stand-in for Yarn Spinner: dialogue views, line providers and the line and option types handed to them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Markup;

namespace Yarn
{
    /// <summary>A line as the script gives it: its id and the values for its {0}, {1} ... placeholders.</summary>
    public struct Line
    {
        public string ID;
        public string[] Substitutions;
    }
}

namespace Yarn.Markup
{
    public struct MarkupParseResult
    {
        public string Text;

        public MarkupParseResult(string text)
        {
            Text = text;
        }
    }
}

namespace Yarn.Unity
{
    /// <summary>
    /// Receives lines and options from a DialogueRunner. Each callback must be called once for the
    /// dialogue to go on.
    /// </summary>
    public abstract class DialogueViewBase : MonoBehaviour
    {
        public virtual void DialogueStarted()
        {
        }

        public virtual void RunLine(LocalizedLine dialogueLine, Action onDialogueLineFinished)
        {
            onDialogueLineFinished?.Invoke();
        }

        public virtual void InterruptLine(LocalizedLine dialogueLine, Action onDialogueLineFinished)
        {
            onDialogueLineFinished?.Invoke();
        }

        public virtual void DismissLine(Action onDismissalComplete)
        {
            onDismissalComplete?.Invoke();
        }

        public virtual void RunOptions(DialogueOption[] dialogueOptions, Action<int> onOptionSelected)
        {
        }

        public virtual void DialogueComplete()
        {
        }
    }

    /// <summary>Turns a line id into the text of the current locale. The runner sets YarnProject.</summary>
    public abstract class LineProviderBehaviour : MonoBehaviour
    {
        public YarnProject YarnProject;

        public abstract string LocaleCode { get; }

        public abstract LocalizedLine GetLocalizedLine(Line line);

        public abstract void PrepareForLines(IEnumerable<string> lineIDs);
    }

    public class LocalizedLine
    {
        public string TextID;
        public string RawText;
        public string[] Substitutions;
        public string[] Metadata;
        /// <summary>The whole text, "Speaker: " included; set by the runner from RawText.</summary>
        public MarkupParseResult Text;

        /// <summary>The part before the first ':' of the text, or null when it has none.</summary>
        public string CharacterName => SplitSpeaker(Text.Text, out _);

        public MarkupParseResult TextWithoutCharacterName
        {
            get
            {
                SplitSpeaker(Text.Text, out var rest);
                return new MarkupParseResult(rest);
            }
        }

        private static string SplitSpeaker(string text, out string rest)
        {
            text ??= string.Empty;
            int colon = text.IndexOf(':');
            if (colon <= 0)
            {
                rest = text;
                return null;
            }
            rest = text.Substring(colon + 1).TrimStart();
            return text.Substring(0, colon).Trim();
        }
    }

    /// <summary>The view hands back its index to onOptionSelected to choose it.</summary>
    public class DialogueOption
    {
        public LocalizedLine Line;
    }
}
