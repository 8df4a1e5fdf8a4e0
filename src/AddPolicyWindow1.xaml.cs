/*
 * Lets the user build policy statements token by token from symbol buttons and name lists, checks
 * their shape, and stores them per MainWindow.clusterName through MisUseAnObjectsDB. Every token
 * goes through append, which writes it to the rich text box and records it in if_then_rc_formula.
 * The two completeness flags and functionalParameters form a small state machine that forces the
 * right parameters after a function name is picked. noOpenSym tracks the bracket a connective or
 * temporal word left open. Saving closes that bracket, validates the text, stores it, rebuilds the
 * saved-statement list and resets the composing state through clearAll. Statements and functions
 * carry a Delete menu whose MenuItem Tag points back at what to remove.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using PMisuseAn.io;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace PMisuseAn
{
    /// <summary>
    /// The policy statement editor. It builds "IF ... THEN ... [UNLESS ...]" from the buttons and
    /// lists, with every token followed by a space, as PolicyStatementAnalyser splits on spaces.
    /// </summary>
    public partial class AddPolicyWindow1 : Window
    {
        /// <summary>
        /// Told through loadPolicyStatements after each rebuild of the statement list; stays null
        /// when the window is built with the parameterless constructor.
        /// </summary>
        ContextInterface ci_;

        /// <summary>
        /// All agent, environment and regulatory attributes of the cluster, in that order; the
        /// selection handler looks up a picked attribute's domain and literal type here.
        /// </summary>
        List<Attribute> attributes;

        /// <summary>
        /// Keys are "symbol_", "attribute_", ... plus comp_id, as in the aggregation editor.
        /// </summary>
        ListDictionary if_then_rc_formula = new ListDictionary();
        /// <summary>
        /// Suffix of the next formula key. It only grows while composing, so ListDictionary.Add
        /// never sees a duplicate key, and it returns to 1 only together with the dictionary's
        /// Clear.
        /// </summary>
        int comp_id = 1;

        /// <summary>
        /// False while a policy function waits for its three parameters; starting any function sets
        /// both flags, so they are never both false.
        /// </summary>
        bool functionalSpecComplete = true;
        bool groupfunctionalSpecComplete = true;

        /// <summary>
        /// Parameters picked so far for the open policy function; its count (0, 1 or 2) tells the
        /// selection handler whether an actor/group or an attribute comes next.
        /// </summary>
        List<string> functionalParameters = new List<string>();

        /// <summary>
        /// One entry for each "(" opened by a connective or a temporal word and still open.
        /// </summary>
        List<string> noOpenSym = new List<string>();

        static readonly string[] temporalWords = { "PREVIOUSLY", "EVENTUALLY", "NEXT-TIME", "LAST-TIME", "ALL-TIME", "HENCEFORTH" };

        /// <summary>
        /// Symbols that open a bracket; any other button text is appended as it is.
        /// </summary>
        static readonly string[] openingSymbols = new[] { "¬", "∧", "V", "⊨" }.Concat(temporalWords).ToArray();

        public AddPolicyWindow1()
        {
            InitializeComponent();
            this.Left = 20; this.Top = 25;
            // Token lists load before the statement list, and both load before the other
            // constructor can set ci_.
            loadTokenLists();
            reloadPolicyStatementsTable();
        }

        public AddPolicyWindow1(ContextInterface ci) : this()
        {
            ci_ = ci;
        }

        private void append(string kind, string text)
        {
            if_then_rc_tb.AppendText(text + " ");
            // Example: with comp_id 4, picking attribute "role" stores key "attribute_4" with
            // value "role" and moves comp_id to 5.
            if_then_rc_formula.Add(kind + "_" + comp_id, text);
            comp_id++;
        }

        private void autoCloseSymbols()
        {
            // Appends one ")" per entry; Symbol_Button_Click never lets the list grow past one
            // entry, so this adds at most one bracket.
            foreach (string n in noOpenSym)
            {
                append("symbol", ")");
            }
            noOpenSym = new List<string>();
        }

        private void Symbol_Auto_Close_Button_Click(object sender, RoutedEventArgs e)
        {
            autoCloseSymbols();
        }

        /// <summary>
        /// Connectives and temporal words open a bracket, closing the open one first so that
        /// groups do not nest. IF, THEN and UNLESS close every open bracket before they are added.
        /// </summary>
        private void Symbol_Button_Click(object sender, RoutedEventArgs e)
        {
            string symbol = (string)((Button)sender).Content;
            if (openingSymbols.Contains(symbol))
            {
                // Example: "∧" with nothing open appends "∧ ( " and records one entry; a following
                // "EVENTUALLY" appends ") EVENTUALLY ( " and the count stays one.
                if (noOpenSym.Count > 0)
                {
                    append("symbol", ")");
                }
                else
                {
                    noOpenSym.Add("(");
                }
                append("symbol", symbol);
                append("symbol", "(");
            }
            else
            {
                if (symbol.Equals("IF") || symbol.Equals("THEN") || symbol.Equals("UNLESS"))
                {
                    autoCloseSymbols();
                }
                append("symbol", symbol);
            }
        }

        private void Clear_Button_Click(object sender, RoutedEventArgs e)
        {
            clearAll();
        }

        private void clearAll()
        {
            // A fresh FlowDocument drops all text; the dictionary, counters and bracket state are
            // reset with it so they keep matching the text.
            if_then_rc_tb.Document = new FlowDocument();
            functionalSpecComplete = true;
            groupfunctionalSpecComplete = true;
            functionalParameters = new List<string>();
            noOpenSym = new List<string>();
            if_then_rc_formula.Clear();
            domain_l_t.Content = "";
            comp_id = 1;
        }

        public void loadTokenLists()
        {
            List<Attribute> agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            List<Attribute> environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            List<Attribute> regulatoryAttributes = MisUseAnObjectsDB.loadRegulatoryAttributes(MainWindow.clusterName);
            // These lists get plain names through ItemsSource; the function lists are filled
            // through Items with ListBoxItems instead, which is what allows their Clear on each
            // reload.
            agentAttributes_lb.ItemsSource = agentAttributes.Select(a => a.name).ToList();
            environmentAttributes_lb.ItemsSource = environmentalAttributes.Select(a => a.name).ToList();
            regulatoryAttributes_lb.ItemsSource = regulatoryAttributes.Select(a => a.name).ToList();
            attributes = agentAttributes.Concat(environmentalAttributes).Concat(regulatoryAttributes).ToList();

            // Fixed role names, not read from the database.
            actors_lb.ItemsSource = new List<string> { "sender", "receiver", "subject" };
            agents_lb.ItemsSource = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
            groups_lb.ItemsSource = MisUseAnObjectsDB.loadAllGroupNamesDB(MainWindow.clusterName);
            loadFunctionList(policyFunctions_lb, MisUseAnObjectsDB.loadAllPolicyFunctions(MainWindow.clusterName));
            loadFunctionList(groupFunctions_lb, MisUseAnObjectsDB.loadAllGroupFunctions(MainWindow.clusterName));
        }

        /// <summary>
        /// The function lists hold items with the statement list's Delete menu; each item's Tag
        /// is its list's kind.
        /// </summary>
        private void loadFunctionList(ListBox lb, List<string> functions)
        {
            lb.Items.Clear();
            foreach (string function in functions)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = function;
                // Copying the list's Tag lets del_function_b_Click choose between the policy and
                // the group delete call.
                lbi.Tag = lb.Tag;
                lbi.ContextMenu = deleteMenu(lbi, del_function_b_Click);
                // A right click would select the item and so add it to the statement.
                lbi.PreviewMouseRightButtonDown += (o, e) => e.Handled = true;
                lb.Items.Add(lbi);
            }
        }

        /// <summary>
        /// Appends the picked name; the list's Tag gives its kind. A policy function opens
        /// "f (" and takes three parameters: an actor role or group, an attribute, an actor role
        /// or group. A group function opens "g (" and takes one group.
        /// </summary>
        private void token_lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (lb.SelectedItem == null)
                return;

            // Function lists hold ListBoxItems and the other lists plain strings; both yield the
            // displayed name.
            string selectedValue = ((lb.SelectedItem as ListBoxItem)?.Content ?? lb.SelectedItem).ToString();
            string kind = (string)lb.Tag;
            // Cleared so the same item can be picked again; this fires the handler with no item.
            lb.SelectedIndex = -1;

            // Three modes: a group function waiting for its group, a policy function waiting for
            // parameters, or free input. The first two reject a wrong kind with a warning and
            // append nothing.
            if (!groupfunctionalSpecComplete)
            {
                if (!kind.Equals("group"))
                {
                    MessageBox.Show(this,
                        "group expected.",
                        "Policy definition error",
                          MessageBoxButton.OK,
                          MessageBoxImage.Warning,
                          MessageBoxResult.Cancel);
                    return;
                }
                // Example: "g" then group "staff" gives "g ( staff ) ".
                groupfunctionalSpecComplete = true;
                append(kind, selectedValue);
                append("symbol", ")");
            }
            else if (!functionalSpecComplete)
            {
                // Parameter order is actor/group, attribute, actor/group, so only the second pick
                // (count 1) must be an attribute.
                bool attributeExpected = functionalParameters.Count() == 1;
                if (attributeExpected ? !kind.Equals("attribute") : !(kind.Equals("actor") || kind.Equals("group")))
                {
                    MessageBox.Show(this,
                        attributeExpected ? "attribute expected." : "actor role/group expected.",
                        "Policy definition error",
                          MessageBoxButton.OK,
                          MessageBoxImage.Warning,
                          MessageBoxResult.Cancel);
                    return;
                }
                functionalParameters.Add(selectedValue);
                append(kind, selectedValue);
                // Example: "f", then "sender", "role", "receiver" gives "f ( sender , role ,
                // receiver ) " and returns to free input.
                if (functionalParameters.Count() == 3)
                {
                    functionalSpecComplete = true;
                    functionalParameters = new List<string>();
                    append("symbol", ")");
                }
                else
                {
                    append("symbol", ",");
                }
            }
            else
            {
                append(kind, selectedValue);
                if (kind.Equals("policyFunction") || kind.Equals("groupFunction"))
                {
                    // Both flags are set from the kind, so a policy function clears only
                    // functionalSpecComplete and a group function only
                    // groupfunctionalSpecComplete.
                    functionalSpecComplete = !kind.Equals("policyFunction");
                    groupfunctionalSpecComplete = !kind.Equals("groupFunction");
                    append("symbol", "(");
                }
            }

            // Runs for attributes accepted in any mode, including as a function parameter;
            // rejected picks have already returned and leave the shown domain unchanged.
            if (kind.Equals("attribute"))
            {
                Attribute a = attributes.Find(x => x.name.Equals(selectedValue));
                domain_l_t.Content = String.Join(", ", a.domain) + " " + a.literalType;
            }
        }

        /// <summary>
        /// Saves the visible text of the statement box with the chosen transmission principle.
        /// The analyser splits the text at every IF, then at THEN and UNLESS, and every THEN
        /// part it reads is temporal: one IF, a THEN after it, and a temporal word before any
        /// UNLESS are needed.
        /// </summary>
        private void add_policy_statement_b_Click(object sender, RoutedEventArgs e)
        {
            // A half-entered function would leave an unclosed "(" and missing parameters in the
            // saved text.
            if (!functionalSpecComplete || !groupfunctionalSpecComplete)
            {
                MessageBox.Show(this,
                    "function parameters expected.",
                    "Policy definition error",
                      MessageBoxButton.OK,
                      MessageBoxImage.Warning,
                      MessageBoxResult.Cancel);
                return;
            }
            // Closing first puts the final ")" into the text read next.
            autoCloseSymbols();

            TextRange if_then_range = new TextRange(if_then_rc_tb.Document.ContentStart,
                if_then_rc_tb.Document.ContentEnd);
            // Trim removes the space left after the last token and any line break at the
            // document's end.
            string statement = if_then_range.Text.Trim();

            // Example: "IF a THEN EVENTUALLY ( b )" splits into an empty part and " a THEN
            // EVENTUALLY ( b )"; exactly two parts means exactly one IF, and splitting the second
            // on THEN gives " a " and " EVENTUALLY ( b )".
            string[] afterIF = Regex.Split(statement, "IF");
            string[] afterTHEN = afterIF.Length == 2 ? Regex.Split(afterIF[1], "THEN") : null;
            if (afterTHEN == null || afterTHEN.Length < 2)
            {
                MessageBox.Show(this,
                    "one IF ... THEN ... expected.",
                    "Policy definition error",
                      MessageBoxButton.OK,
                      MessageBoxImage.Warning,
                      MessageBoxResult.Cancel);
                return;
            }
            string thenPart = Regex.Split(afterTHEN[1], "UNLESS")[0];
            // Only the text between the first THEN and the first UNLESS after it is searched, word
            // by word on spaces.
            if (!thenPart.Split(' ').Any(w => temporalWords.Contains(w)))
            {
                MessageBox.Show(this,
                    "temporal operator after THEN expected.",
                    "Policy definition error",
                      MessageBoxButton.OK,
                      MessageBoxImage.Warning,
                      MessageBoxResult.Cancel);
                return;
            }

            // The transmission principle is the text of the selected ComboBoxItem.
            string tp = (string)((ComboBoxItem)tp_cb.SelectedItem).Content;
            MisUseAnObjectsDB.addPolicyStatement(statement, tp, MainWindow.clusterName);
            reloadPolicyStatementsTable();
            // The list is rebuilt before the composing state is cleared; a failed check above
            // returns early and keeps both text and state for editing.
            clearAll();
        }

        /// <summary>
        /// Rebuilds the statement list and the page's one. ci_ is still null while the
        /// constructor fills the list.
        /// </summary>
        private void reloadPolicyStatementsTable()
        {
            List<Policy> policies = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
            policies_lb.Items.Clear();

            // c is the 1-based number shown before each statement.
            int c = 1;
            foreach (Policy policy in policies)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.FontSize = 10.5;

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                ContentPresenter cp_n = new ContentPresenter();
                cp_n.Content = c + ".";
                c++;

                ContentPresenter cp_t = new ContentPresenter();

                // Items.Count is read before this item is added, so rows 1, 3, 5 and so on are
                // shaded.
                if (policies_lb.Items.Count % 2 == 0)
                    lbi.Background = Brushes.AliceBlue;

                cp_t.Content = "[TP:" + policy.transmissionPrinciple + "] " + policy.statement;
                cp_n.Width = 15;
                // The 25 left over covers the 15-wide number column plus a margin.
                cp_t.Width = policies_lb.Width - 25;

                sp.Children.Add(cp_n);
                sp.Children.Add(cp_t);

                // The Policy itself becomes the menu item's Tag, which
                // del_policy_statement_b_Click reads back.
                lbi.ContextMenu = deleteMenu(policy, del_policy_statement_b_Click);
                lbi.Content = sp;
                lbi.Tag = policy;

                policies_lb.Items.Add(lbi);
            }

            if (ci_ != null)
            {
                ci_.loadPolicyStatements();
            }
        }

        private ContextMenu deleteMenu(object tag, RoutedEventHandler delete)
        {
            ContextMenu cm = new ContextMenu();
            cm.Height = 64;
            cm.Width = 136;

            MenuItem del_mi = new MenuItem();
            del_mi.Header = "Delete";
            del_mi.Tag = tag;
            // The handler reaches the object to delete only through del_mi.Tag, so each caller
            // passes what its handler casts back: a Policy or a ListBoxItem.
            del_mi.AddHandler(MenuItem.ClickEvent, delete);
            del_mi.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            del_mi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            del_mi.FontSize = 12;
            del_mi.Foreground = Brushes.DarkGreen;

            BitmapImage btmap = new BitmapImage();
            btmap.BeginInit();
            // Pack resource path inside the PMisuseAn assembly; each menu builds its own image.
            Uri p = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
            btmap.UriSource = p;
            btmap.EndInit();
            System.Windows.Controls.Image i = new System.Windows.Controls.Image();
            i.Source = btmap;
            del_mi.Icon = i;

            cm.Items.Add(del_mi);
            return cm;
        }

        private void del_policy_statement_b_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("Confirm delete...",
                                                           "Delete",
                                                           MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question);

            // The dialog offers only Yes and No, so any other answer proceeds.
            if (msg == MessageBoxResult.No)
                return;

            Policy policy = (Policy)((MenuItem)sender).Tag;
            // The row is identified by statement text, transmission principle and cluster.
            MisUseAnObjectsDB.deletePolicyStatement(policy.statement, policy.transmissionPrinciple, MainWindow.clusterName);
            reloadPolicyStatementsTable();
        }

        private void del_function_b_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("Confirm delete...",
                                                           "Delete",
                                                           MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question);

            if (msg == MessageBoxResult.No)
                return;

            ListBoxItem lbi = (ListBoxItem)((MenuItem)sender).Tag;
            // Any Tag other than "policyFunction" goes to the group delete.
            if (lbi.Tag.Equals("policyFunction"))
                MisUseAnObjectsDB.deletePolicyFunctionDB((string)lbi.Content, MainWindow.clusterName);
            else
                MisUseAnObjectsDB.deleteGroupFunctionDB((string)lbi.Content, MainWindow.clusterName);
            // Reloads every token list, not only the function ones, which also refreshes
            // attributes.
            loadTokenLists();
        }

        private void new_policy_function_b_Click(object sender, RoutedEventArgs e)
        {
            NewPolicyFunctionWindow npfw = new NewPolicyFunctionWindow();
            npfw.Owner = this;
            // ShowDialog blocks, so the reload runs only after the dialog has closed.
            npfw.ShowDialog();
            loadTokenLists();
        }

        private void new_group_function_b_Click(object sender, RoutedEventArgs e)
        {
            NewGroupFunctionWindow ngfw = new NewGroupFunctionWindow();
            ngfw.Owner = this;
            ngfw.ShowDialog();
            loadTokenLists();
        }
    }
}
