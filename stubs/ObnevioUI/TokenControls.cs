// Stands in for the maker's WinForms control kit (Obnevio.UI): the token editors, inputs whose
// text may hold %(Name) tokens, with a button that lists the tokens to insert.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// Hosts an input control and a token button; choosing a token from the button's menu inserts
    /// it into the input as %(Name).
    /// </summary>
    public partial class ControlWithTokens : RtlUserControl
    {
        private readonly Button tokenButton = new Button();
        private readonly ContextMenuStrip tokenMenu = new ContextMenuStrip();
        private Control inputControl;
        private IList<TokenListMenuItem> tokens = new List<TokenListMenuItem>();

        public ControlWithTokens()
        {
            tokenButton.Text = "%";
            tokenButton.Width = 22;
            tokenButton.Dock = DockStyle.Right;
            tokenButton.FlatStyle = FlatStyle.Flat;
            tokenButton.Click += (sender, e) => ShowTokenMenu();
            Controls.Add(tokenButton);
            AutoSizeHeight = true;
        }

        /// <summary>
        /// A token offered by the token button: Display is the text shown and inserted.
        /// </summary>
        public partial class TokenListMenuItem
        {
            public TokenListMenuItem(string display, string tokenName, bool isGroup, bool enabled)
            {
                Display = display;
                TokenName = tokenName;
                IsGroup = isGroup;
                Enabled = enabled;
            }

            public string Display { get; private set; }

            public string TokenName { get; private set; }

            public bool IsGroup { get; private set; }

            public bool Enabled { get; private set; }

            public override string ToString()
            {
                return Display;
            }
        }

        public bool ShowTokenList
        {
            get { return tokenButton.Visible; }
            set { tokenButton.Visible = value; }
        }

        /// <summary>
        /// Whether the control sizes its height to the input control.
        /// </summary>
        public bool AutoSizeHeight { get; set; }

        public Button TokenButton
        {
            get { return tokenButton; }
        }

        public Control InputControl
        {
            get
            {
                return inputControl;
            }

            set
            {
                if (inputControl != null)
                {
                    Controls.Remove(inputControl);
                }

                inputControl = value;
                if (inputControl != null)
                {
                    inputControl.Dock = DockStyle.Fill;
                    Controls.Add(inputControl);
                    inputControl.BringToFront();
                    if (AutoSizeHeight)
                    {
                        Height = inputControl.Height;
                    }
                }
            }
        }

        public IList<TokenListMenuItem> Tokens
        {
            get { return tokens; }
            set { tokens = value ?? new List<TokenListMenuItem>(); }
        }

        /// <summary>
        /// Every token the input may refer to.
        /// </summary>
        public IList<TokenListMenuItem> AllTokens
        {
            get { return new ReadOnlyCollection<TokenListMenuItem>(tokens.ToList()); }
        }

        private void ShowTokenMenu()
        {
            tokenMenu.Items.Clear();
            foreach (TokenListMenuItem token in tokens)
            {
                ToolStripItem item = tokenMenu.Items.Add(token.Display);
                item.Enabled = token.Enabled;
                TokenListMenuItem chosen = token;
                item.Click += (sender, e) => InsertToken(chosen);
            }

            tokenMenu.Show(tokenButton, new Point(0, tokenButton.Height));
        }

        private void InsertToken(TokenListMenuItem token)
        {
            string text = "%(" + token.Display + ")";
            var textBox = inputControl as TextBoxBase;
            var comboBox = inputControl as ComboBox;
            if (textBox != null)
            {
                textBox.SelectedText = text;
            }
            else if (comboBox != null && comboBox.DropDownStyle != ComboBoxStyle.DropDownList)
            {
                comboBox.SelectedText = text;
            }
            else if (inputControl != null)
            {
                inputControl.Text += text;
            }
        }
    }

    /// <summary>
    /// A text box whose %(Name) tokens can be checked.
    /// </summary>
    public class TokenTextBoxBase : TextBox
    {
        private static readonly Regex TokenPattern = new Regex(@"%\(([^()]+)\)");

        public class TokenReference
        {
            public TokenReference(string tokenName)
            {
                TokenName = tokenName;
            }

            public string TokenName { get; private set; }
        }

        /// <summary>
        /// Asks whether a token of the text is valid; IsValid starts true.
        /// </summary>
        public class ValidateTokenEventArgs : EventArgs
        {
            public ValidateTokenEventArgs(TokenReference token)
            {
                Token = token;
                IsValid = true;
            }

            public TokenReference Token { get; private set; }

            public bool IsValid { get; set; }

            public bool Handled { get; set; }
        }

        /// <summary>
        /// Asks for the tokens the text may use.
        /// </summary>
        public class ResolveTokensEventArgs : EventArgs
        {
            public IList<ControlWithTokens.TokenListMenuItem> Tokens { get; set; }
        }

        public event EventHandler<ValidateTokenEventArgs> ValidateToken;

        public event EventHandler<ResolveTokensEventArgs> ResolveTokens;

        public bool SupportsGoToDefinition { get; set; }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            ForeColor = TokenChecker.AreValid(this, Text, ValidateToken, ResolveTokens) ? SystemColors.WindowText : Color.Red;
            base.OnValidating(e);
        }

        internal static IEnumerable<string> FindTokens(string text)
        {
            return TokenPattern.Matches(text ?? string.Empty).Cast<Match>().Select(m => m.Groups[1].Value);
        }
    }

    public partial class TokenTextBox : TokenTextBoxBase
    {
    }

    internal static class TokenChecker
    {
        /// <summary>
        /// Raises ValidateToken for each token of the text (IsValid first says whether the token is
        /// among those ResolveTokens gives, when it gives any); true when all are valid.
        /// </summary>
        public static bool AreValid(object sender, string text, EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> validate, EventHandler<TokenTextBoxBase.ResolveTokensEventArgs> resolve)
        {
            var known = new TokenTextBoxBase.ResolveTokensEventArgs();
            if (resolve != null)
            {
                resolve(sender, known);
            }

            bool valid = true;
            foreach (string name in TokenTextBoxBase.FindTokens(text))
            {
                var e = new TokenTextBoxBase.ValidateTokenEventArgs(new TokenTextBoxBase.TokenReference(name));
                if (known.Tokens != null)
                {
                    e.IsValid = known.Tokens.Any(t => t.Display == name);
                }

                if (validate != null)
                {
                    validate(sender, e);
                }

                valid &= e.IsValid;
            }

            return valid;
        }
    }

    /// <summary>
    /// A combo box whose text may hold tokens.
    /// </summary>
    public class TokenComboBoxControl : ComboBox
    {
        private BorderStyle borderStyle = BorderStyle.Fixed3D;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public event EventHandler<TokenTextBox.ResolveTokensEventArgs> ResolveTokens;

        public bool SupportsGoToDefinition { get; set; }

        public BorderStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }

            set
            {
                borderStyle = value;
                FlatStyle = value == BorderStyle.None ? FlatStyle.Flat : FlatStyle.Standard;
            }
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            ForeColor = TokenChecker.AreValid(this, Text, ValidateToken, ResolveTokens) ? SystemColors.WindowText : Color.Red;
            base.OnValidating(e);
        }
    }

    /// <summary>
    /// A checked list of values; a value that is not one of the items (such as a token) is shown
    /// in a text box instead.
    /// </summary>
    public class TokenCheckedListBoxControl : UserControl
    {
        private readonly CheckedListBox list = new CheckedListBox();
        private readonly TokenTextBox textBox = new TokenTextBox();
        private List<string> value = new List<string>();
        private bool updating;

        public TokenCheckedListBoxControl()
        {
            list.Dock = DockStyle.Fill;
            list.CheckOnClick = true;
            textBox.Dock = DockStyle.Fill;
            textBox.Visible = false;
            Controls.Add(list);
            Controls.Add(textBox);
            list.ItemCheck += (sender, e) => BeginInvokeUpdate();
            textBox.TextChanged += (sender, e) => UpdateValue();
            textBox.ValidateToken += (sender, e) => ValidateToken?.Invoke(this, e);
            textBox.ResolveTokens += (sender, e) => ResolveTokens?.Invoke(this, e);
        }

        public event EventHandler<ChangedEventArgs<List<string>>> ValueChanged;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public event EventHandler<TokenTextBox.ResolveTokensEventArgs> ResolveTokens;

        public bool SupportsGoToDefinition { get; set; }

        public CheckedListBox.ObjectCollection Items
        {
            get { return list.Items; }
        }

        public bool ShowingTokenTextbox
        {
            get { return textBox.Visible; }
        }

        public int SelectedIndex
        {
            get { return list.SelectedIndex; }
            set { list.SelectedIndex = value; }
        }

        public int SelectionStart
        {
            get { return textBox.SelectionStart; }
        }

        public int SelectionLength
        {
            get { return textBox.SelectionLength; }
        }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>
        /// The checked items, or the one text when the value is not among the items.
        /// </summary>
        public List<string> Value
        {
            get
            {
                return new List<string>(value);
            }

            set
            {
                updating = true;
                List<string> values = value ?? new List<string>();
                bool asText = values.Count == 1 && values[0].Length > 0 && !list.Items.Contains(values[0]);
                textBox.Visible = asText;
                list.Visible = !asText;
                textBox.Text = asText ? values[0] : string.Empty;
                for (int i = 0; i < list.Items.Count; i++)
                {
                    list.SetItemChecked(i, values.Contains(Convert.ToString(list.Items[i])));
                }

                this.value = new List<string>(values);
                updating = false;
            }
        }

        public void SelectAll()
        {
            textBox.SelectAll();
        }

        public void SetBorderStyle(BorderStyle style)
        {
            list.BorderStyle = style;
            textBox.BorderStyle = style;
        }

        private void BeginInvokeUpdate()
        {
            // ItemCheck is raised before the check state changes.
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(UpdateValue));
            }
            else
            {
                UpdateValue();
            }
        }

        private void UpdateValue()
        {
            if (updating)
            {
                return;
            }

            List<string> old = value;
            value = textBox.Visible ? new List<string> { textBox.Text } : list.CheckedItems.Cast<object>().Select(o => Convert.ToString(o)).ToList();
            ValueChanged?.Invoke(this, new ChangedEventArgs<List<string>>(old, new List<string>(value)));
        }
    }
}
