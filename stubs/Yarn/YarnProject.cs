// Stand-in for Yarn Spinner: YarnProject (the compiled .yarn scripts, their base-language text and line metadata) and its parser.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Yarn.Unity
{
    /// <summary>
    /// What Unity's Yarn importer would build from the game's .yarn files. Supported syntax: nodes with
    /// headers (title:, tags:, others ignored), "---", body, "==="; lines "Speaker: text #line:id #tag";
    /// options "-> text #line:id" with an indented block; commands "&lt;&lt;name args&gt;&gt;"; "//" comments.
    /// </summary>
    public class YarnProject
    {
        public readonly LineMetadata lineMetadata = new LineMetadata();

        internal readonly Dictionary<string, YarnNode> Nodes = new Dictionary<string, YarnNode>();
        private readonly Localization _baseLocalization = new Localization();
        private readonly List<string> _lineIds = new List<string>();

        /// <summary>Where the game's scripts are shipped: &lt;AppContext.BaseDirectory&gt;/Data/Dialogue.</summary>
        public static string DefaultFolder => Path.Combine(AppContext.BaseDirectory, "Data", "Dialogue");

        public IReadOnlyList<string> LineIds => _lineIds;

        /// <summary>All *.yarn files under the folder (default: DefaultFolder), in path order.</summary>
        public static YarnProject FromFolder(string folder = null)
        {
            var files = Directory.GetFiles(folder ?? DefaultFolder, "*.yarn", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            var project = new YarnProject();
            foreach (var path in files)
            {
                project.Parse(File.ReadAllText(path), Path.GetFileNameWithoutExtension(path));
            }
            return project;
        }

        /// <summary>The scripts are the only language: every code gets their own text.</summary>
        public Localization GetLocalization(string localeCode) => _baseLocalization;

        private void Parse(string source, string file)
        {
            var lines = source.Replace("\r\n", "\n").Split('\n');
            int i = 0;
            while (i < lines.Length)
            {
                string title = null;
                var tags = Array.Empty<string>();
                for (; i < lines.Length && lines[i].Trim() != "---"; i++)
                {
                    var header = StripComment(lines[i]).Trim();
                    if (header.Length == 0)
                    {
                        continue;
                    }
                    int colon = header.IndexOf(':');
                    if (colon < 0)
                    {
                        throw Error(file, i, "expected a header or ---");
                    }
                    var key = header.Substring(0, colon).Trim();
                    var value = header.Substring(colon + 1).Trim();
                    if (key == "title")
                    {
                        title = value;
                    }
                    else if (key == "tags")
                    {
                        tags = value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                if (i >= lines.Length)
                {
                    if (title == null)
                    {
                        break;
                    }
                    throw Error(file, i, "node " + title + " has no ---");
                }
                if (title == null || Nodes.ContainsKey(title))
                {
                    throw Error(file, i, title == null ? "node without title" : "duplicate node " + title);
                }

                var body = new List<(int Indent, string Text, int Number)>();
                for (i++; i < lines.Length && lines[i].Trim() != "==="; i++)
                {
                    var text = StripComment(lines[i]).Replace("\t", "    ");
                    if (text.Trim().Length > 0)
                    {
                        body.Add((text.Length - text.TrimStart().Length, text.Trim(), i));
                    }
                }
                if (i >= lines.Length)
                {
                    throw Error(file, i, "node " + title + " has no ===");
                }
                i++;

                var node = new YarnNode { Title = title, Tags = tags };
                int pos = 0;
                CompileBlock(body, ref pos, -1, node, file);
                Nodes.Add(title, node);
            }
        }

        // Emits the statements indented deeper than parentIndent. An option group becomes an Options
        // instruction whose targets are the options' blocks; each block ends with a Goto past the group.
        private void CompileBlock(List<(int Indent, string Text, int Number)> body, ref int pos, int parentIndent,
            YarnNode node, string file)
        {
            while (pos < body.Count && body[pos].Indent > parentIndent)
            {
                var (indent, text, number) = body[pos];
                if (text.StartsWith("->"))
                {
                    var options = new YarnInstruction { Op = YarnOp.Options };
                    node.Code.Add(options);
                    var exits = new List<YarnInstruction>();
                    while (pos < body.Count && body[pos].Indent == indent && body[pos].Text.StartsWith("->"))
                    {
                        // A condition such as <<if $x>> after an option's text stays part of the
                        // option's text, and the option is always offered; Yarn Spinner evaluates
                        // the condition and marks the option unavailable.
                        options.Ids.Add(AddLine(body[pos].Text.Substring(2).Trim(), node, file, body[pos].Number));
                        options.Targets.Add(node.Code.Count);
                        pos++;
                        CompileBlock(body, ref pos, indent, node, file);
                        var exit = new YarnInstruction { Op = YarnOp.Goto };
                        node.Code.Add(exit);
                        exits.Add(exit);
                    }
                    exits.ForEach(e => e.Target = node.Code.Count);
                }
                else if (text.StartsWith("<<"))
                {
                    if (!text.EndsWith(">>") || text.Substring(2, text.Length - 4).Trim().Length == 0)
                    {
                        throw Error(file, number, "malformed command " + text);
                    }
                    // Every <<…>> statement becomes a command for the runner's handlers, including
                    // jump, if, else, endif, set and declare, which Yarn Spinner compiles into
                    // control flow and variable changes instead of dispatching to handlers.
                    node.Code.Add(new YarnInstruction { Op = YarnOp.Command, Text = text.Substring(2, text.Length - 4).Trim() });
                    pos++;
                }
                else
                {
                    // The line's text is stored word for word: inline expressions such as {$name}
                    // are not evaluated, as Yarn Spinner would evaluate them, so they reach the
                    // views unchanged.
                    node.Code.Add(new YarnInstruction { Op = YarnOp.Line, Text = AddLine(text, node, file, number) });
                    pos++;
                }
            }
        }

        // Registers "text #line:id #tag ..." and returns its id (an implicit one when it has no #line: tag).
        private string AddLine(string source, YarnNode node, string file, int number)
        {
            int hash = source.IndexOf('#');
            while (hash > 0 && source[hash - 1] == '\\')
            {
                hash = source.IndexOf('#', hash + 1);
            }
            var text = (hash < 0 ? source : source.Substring(0, hash)).Trim().Replace("\\#", "#");
            var tags = hash < 0
                ? new List<string>()
                : source.Substring(hash).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => t.TrimStart('#')).Where(t => t.Length > 0).ToList();
            var id = tags.FirstOrDefault(t => t.StartsWith("line:"));
            tags.Remove(id);
            id ??= $"line:{file}-{node.Title}-{_lineIds.Count}";
            if (_baseLocalization.Strings.ContainsKey(id))
            {
                throw Error(file, number, "duplicate line id " + id);
            }
            _baseLocalization.Strings.Add(id, text);
            lineMetadata.Tags.Add(id, tags.ToArray());
            _lineIds.Add(id);
            return id;
        }

        private static string StripComment(string line)
        {
            int comment = line.IndexOf("//", StringComparison.Ordinal);
            return comment < 0 ? line : line.Substring(0, comment);
        }

        private static FormatException Error(string file, int index, string message) =>
            new FormatException($"{file}.yarn:{index + 1}: {message}");
    }

    /// <summary>One language's text for each line id.</summary>
    public class Localization
    {
        internal readonly Dictionary<string, string> Strings = new Dictionary<string, string>();

        public string GetLocalizedString(string key) => Strings.TryGetValue(key, out var text) ? text : null;
    }

    /// <summary>The # tags of each line other than its #line: id, without the '#'.</summary>
    public class LineMetadata
    {
        internal readonly Dictionary<string, string[]> Tags = new Dictionary<string, string[]>();

        public string[] GetMetadata(string lineID) => Tags.TryGetValue(lineID, out var tags) ? tags : Array.Empty<string>();
    }

    internal enum YarnOp
    {
        Line,
        Options,
        Command,
        Goto
    }

    internal class YarnInstruction
    {
        public YarnOp Op;
        public string Text;
        public int Target;
        public readonly List<string> Ids = new List<string>();
        public readonly List<int> Targets = new List<int>();
    }

    internal class YarnNode
    {
        public string Title;
        public string[] Tags;
        public readonly List<YarnInstruction> Code = new List<YarnInstruction>();
    }
}
