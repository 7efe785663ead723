/*
 * Describes one file-handling rule and applies it to a single file through DoAction, which moves,
 * copies or renames that file. DoAction returns the new path, null when the rule does not apply,
 * or the old path when a move would leave the file where it is. The Expression setter reads
 * ExpressionType and the Argument setter reads Action, so those two should be set first. CopyFrom
 * writes fields directly and skips the setter checks.
 */
namespace Tidiness.Classes.Rules
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using Directory = Tidiness.Classes.Directory;

    public class Rule
    {
        private string name;
        private string expression;
        private string argument;

        public Rule (Rule rule = null)
        {
            if (rule != null)
            {
                CopyFrom(rule);
            }
        }

        /// <summary>
        /// Throws FileNotFoundException before any pattern work if path names no existing file.
        /// Expression and Argument are expanded on each call, so variables resolve at run time, not
        /// when the rule was set.
        /// </summary>
        public string DoAction (string path)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
            {
                throw new FileNotFoundException();
            }

            string pattern = Directory.ExpandVariables(expression);

            // Normalize wildcards to regular expressions.
            if (ExpressionType == ExpressionType.FileMask)
            {
                // Example: the mask *.txt|*.md becomes ^.*\.txt$|^.*\.md$, so each mask must match
                // the whole name. Note that '?' becomes .?, which matches zero or one character.
                string buf = "^";
                foreach (char c in pattern)
                {
                    switch (c)
                    {
                        case '*': buf += ".*"; continue;
                        case '?': buf += ".?"; continue;
                        case '|': buf += "$|^"; continue;
                        default: buf += Regex.Escape(c.ToString()); continue;
                    }
                }
                pattern = buf + "$";
            }

            // Matching ignores case unless CaseSensitive is set. Move and Copy test only the file
            // name, not its folder.
            Regex regex = new Regex(pattern, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            string arg = Directory.ExpandVariables(argument);
            string newPath;

            switch (Action)
            {
                case Action.Move:
                    if (!regex.IsMatch(file.Name))
                    {
                        return null;
                    }

                    Directory.CreateIfNotExists(arg, false);
                    FileInfo target = new FileInfo(Path.Combine(arg, file.Name));

                    // A file that already lies at its target stays there; on Windows two paths
                    // that differ only in case are one file.
                    if (string.Equals(target.FullName, file.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        return path;
                    }

                    // Without Overwriting, an existing target is left in place and MoveTo throws
                    // an IOException.
                    if (Overwriting && target.Exists)
                    {
                        target.Delete();
                    }

                    file.MoveTo(target.FullName);

                    return target.FullName;

                case Action.Copy:
                    if (!regex.IsMatch(file.Name))
                    {
                        return null;
                    }

                    Directory.CreateIfNotExists(arg, false);
                    newPath = Path.Combine(arg, file.Name);
                    // CopyTo throws an IOException when the target exists and Overwriting is
                    // false.
                    file.CopyTo(newPath, Overwriting);

                    return newPath;

                case Action.Rename:
                    // Here the argument is a replacement pattern, so $1 and similar refer to the
                    // expression's groups. A name with no match comes back unchanged and yields
                    // null. Overwriting is not consulted, and MoveTo throws if the new name is
                    // already taken.
                    newPath = regex.Replace(file.Name, arg);
                    if (file.Name == newPath)
                    {
                        return null;
                    }
                    newPath = Path.Combine(file.DirectoryName, newPath);
                    file.MoveTo(newPath);

                    return newPath;

                default:
                    throw new NotSupportedException();
            }
        }

        public Rule Clone ()
        {
            return new Rule(this);
        }

        /// <summary>
        /// Copies every field past the setters, so nothing is validated and the expression is not
        /// added to Expressions.
        /// </summary>
        public void CopyFrom (Rule rule)
        {
            name = rule.name;
            expression = rule.expression;
            argument = rule.argument;

            Action = rule.Action;
            ExpressionType = rule.ExpressionType;
            CaseSensitive = rule.CaseSensitive;
            Overwriting = rule.Overwriting;
            Final = rule.Final;
        }

        public override string ToString ()
        {
            return name;
        }

        public string Name
        {
            get { return name; }
            set
            {
                // Blank or whitespace-only input is rejected too, with ArgumentNullException even
                // though the value is not null.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException();
                }

                name = value.Trim();
            }
        }

        public Action Action { get; set; }

        public ExpressionType ExpressionType { get; set; }

        public string Expression
        {
            get { return expression; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException();
                }

                value = value.Trim();
                if (ExpressionType == ExpressionType.RegExp)
                {
                    // Building the regex throws ArgumentException for an invalid pattern, so a bad
                    // expression is rejected before it is stored. A file mask is not checked here.
                    Regex.IsMatch("", value);
                }

                expression = value;
                Expressions.Instance.Add(expression);
            }
        }

        public string Argument
        {
            get { return argument; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException();
                }

                if (Action != Action.Rename)
                {
                    value = Directory.NormalizePath(value);
                }

                // The expanded result is discarded; the stored argument keeps its variables for
                // DoAction to expand later.
                Directory.ExpandVariables(value);
                argument = value;
            }
        }

        public bool CaseSensitive { get; set; }

        public bool Overwriting { get; set; }

        public bool Final { get; set; }
    }
}
