// Stand-in for Yarn Spinner: DialogueRunner, which runs a YarnProject's nodes through its views, and Yarn.Dialogue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Events;

namespace Yarn
{
    public class Dialogue
    {
        private readonly Func<Unity.YarnProject> _project;

        internal Dialogue(Func<Unity.YarnProject> project)
        {
            _project = project;
        }

        /// <summary>The node's tags header split at spaces, as written; null for an unknown node.</summary>
        public IEnumerable<string> GetTagsForNode(string nodeName)
        {
            var project = _project();
            return nodeName != null && project != null && project.Nodes.TryGetValue(nodeName, out var node) ? node.Tags : null;
        }

        internal bool NodeExists(string nodeName) => GetTagsForNode(nodeName) != null;
    }
}

namespace Yarn.Unity
{
    /// <summary>
    /// Runs a dialogue in a coroutine: each line goes through the line provider to every view's RunLine,
    /// then DismissLine once all have finished; options go to RunOptions; commands to their handlers.
    /// At the end every view gets DialogueComplete, then onDialogueComplete fires.
    /// </summary>
    public class DialogueRunner : MonoBehaviour
    {
        public YarnProject yarnProject;
        public DialogueViewBase[] dialogueViews;
        public LineProviderBehaviour lineProvider;
        public UnityEvent onDialogueComplete = new UnityEvent();

        private readonly Dictionary<string, Delegate> _commands = new Dictionary<string, Delegate>();
        private Dialogue _dialogue;
        // Bumped by every start and end, so a flow left over from an ended run stops at its next step.
        private int _run;

        public bool IsDialogueRunning { get; private set; }
        public string CurrentNodeName { get; private set; }
        public Dialogue Dialogue => _dialogue ??= new Dialogue(() => yarnProject);

        /// <summary>
        /// If the handler returns a Coroutine (or an IEnumerator, which is started) the dialogue waits for it to end.
        /// </summary>
        public void AddCommandHandler(string commandName, Delegate handler)
        {
            if (_commands.ContainsKey(commandName))
            {
                Debug.LogError($"Cannot add a command handler for {commandName}: one already exists");
                return;
            }
            _commands.Add(commandName, handler);
        }

        public void AddCommandHandler(string commandName, Func<Coroutine> handler)
        {
            AddCommandHandler(commandName, (Delegate)handler);
        }

        public void RemoveCommandHandler(string commandName)
        {
            _commands.Remove(commandName);
        }

        public void StartDialogue(string startNode)
        {
            if (IsDialogueRunning)
            {
                Debug.LogError("Can't start dialogue " + startNode + ": a dialogue is already running");
                return;
            }
            if (!Dialogue.NodeExists(startNode))
            {
                Debug.LogError($"Cannot load node {startNode}: no node of that name has been loaded");
                return;
            }
            IsDialogueRunning = true;
            CurrentNodeName = startNode;
            int run = ++_run;
            lineProvider.YarnProject = yarnProject;
            lineProvider.PrepareForLines(yarnProject.LineIds);
            foreach (var view in Views())
            {
                view.DialogueStarted();
            }
            if (run == _run)
            {
                StartCoroutine(Flow(run));
            }
        }

        /// <summary>Ends a running dialogue as its end would; does nothing when none runs.</summary>
        public void Stop()
        {
            if (!IsDialogueRunning)
            {
                return;
            }
            _run++;
            IsDialogueRunning = false;
            CurrentNodeName = null;
            foreach (var view in Views())
            {
                view.DialogueComplete();
            }
            onDialogueComplete?.Invoke();
        }

        private IEnumerator Flow(int run)
        {
            var node = yarnProject.Nodes[CurrentNodeName];
            bool waited = false;
            for (int pc = 0; pc < node.Code.Count && run == _run;)
            {
                var instruction = node.Code[pc++];
                if (instruction.Op == YarnOp.Goto)
                {
                    pc = instruction.Target;
                }
                else if (instruction.Op == YarnOp.Line)
                {
                    var line = Localize(instruction.Text);
                    var views = Views();
                    int left = views.Length;
                    foreach (var view in views)
                    {
                        view.RunLine(line, Once(() => left--));
                    }
                    if (left > 0)
                    {
                        waited = true;
                        yield return new WaitUntil(() => left <= 0 || run != _run);
                    }
                    if (run != _run)
                    {
                        yield break;
                    }
                    left = views.Length;
                    foreach (var view in views)
                    {
                        view.DismissLine(Once(() => left--));
                    }
                    if (left > 0)
                    {
                        waited = true;
                        yield return new WaitUntil(() => left <= 0 || run != _run);
                    }
                }
                else if (instruction.Op == YarnOp.Options)
                {
                    var options = instruction.Ids.Select(id => new DialogueOption { Line = Localize(id) }).ToArray();
                    int chosen = -1;
                    foreach (var view in Views())
                    {
                        view.RunOptions(options, id =>
                        {
                            if (chosen < 0 && run == _run)
                            {
                                chosen = id;
                            }
                        });
                    }
                    if (chosen < 0)
                    {
                        waited = true;
                        yield return new WaitUntil(() => chosen >= 0 || run != _run);
                    }
                    if (run != _run)
                    {
                        yield break;
                    }
                    if (chosen >= options.Length)
                    {
                        Debug.LogError("Option " + chosen + " chosen of " + options.Length);
                        break;
                    }
                    pc = instruction.Targets[chosen];
                }
                else
                {
                    var result = Dispatch(instruction.Text);
                    if (result is IEnumerator routine)
                    {
                        result = StartCoroutine(routine);
                    }
                    if (result is Coroutine)
                    {
                        waited = true;
                        yield return result;
                    }
                }
            }
            if (run != _run)
            {
                yield break;
            }
            // A dialogue that never waited still ends a frame later, after its starter has subscribed.
            if (!waited)
            {
                yield return null;
            }
            if (run == _run)
            {
                Stop();
            }
        }

        // The game's commands take no arguments.
        private object Dispatch(string command)
        {
            // The whole text between << and >> is the lookup key, so <<fade 2>> looks for a
            // handler named "fade 2" and nothing is passed to the handler; Yarn Spinner takes the
            // first word as the command name and converts the rest into the handler's parameters.
            // Its built-in wait and stop commands are not registered here, so they too need
            // handlers.
            if (!_commands.TryGetValue(command, out var handler))
            {
                Debug.LogError($"No command handler for <<{command}>>; skipped");
                return null;
            }
            try
            {
                return handler.DynamicInvoke();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private LocalizedLine Localize(string id)
        {
            // Substitutions are always empty here, where Yarn Spinner fills them from the line's
            // inline expressions, so {0}-style placeholders are filled only if the line provider
            // returns values.
            var line = lineProvider.GetLocalizedLine(new Line { ID = id, Substitutions = Array.Empty<string>() });
            var text = line.RawText ?? string.Empty;
            var substitutions = line.Substitutions ?? Array.Empty<string>();
            for (int i = 0; i < substitutions.Length; i++)
            {
                text = text.Replace("{" + i + "}", substitutions[i]);
            }
            // The substituted text is used as is: any [markup] stays in the text and no attributes
            // are produced, unlike Yarn Spinner, which parses markup into the result's attributes.
            line.Text = new Markup.MarkupParseResult(text);
            return line;
        }

        private DialogueViewBase[] Views() => dialogueViews.Where(v => v.enabled).ToArray();

        private static Action Once(Action action)
        {
            bool done = false;
            return () =>
            {
                if (!done)
                {
                    done = true;
                    action();
                }
            };
        }
    }
}
