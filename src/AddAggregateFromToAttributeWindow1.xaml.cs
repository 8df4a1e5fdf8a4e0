/*
 * Builds aggregation statements for the current cluster (MainWindow.clusterName). The user clicks
 * attribute names in the agent, environmental and regulatory list boxes and clicks symbol buttons;
 * each click appends text to the rich text box if_then_rc_tb and records a matching token in
 * if_then_rc_formula under a key made unique by comp_id. The first attribute of a statement is
 * followed by "⊨ (", and from the third attribute on, picks from any of the three lists are joined
 * with "∩ "; noOpenSym counts the groups that autoCloseSymbols still has to close. Adding a
 * statement saves the box's plain text through MisUseAnObjectsDB, rebuilds the numbered statement
 * list with a Delete context menu on each entry, and resets all builder state through clearAll.
 * Closing the window with a source attribute reloads that attribute's aggregates and, when the
 * window was opened from AddActorAttributeWindow, refreshes that window's aggregation list.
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
using System.Collections;
using System.Collections.Specialized;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddAggregateFromToAttributeWindow1.xaml
    /// </summary>

    public partial class AddAggregateFromToAttributeWindow1 : Window
    {
        /// <summary>
        /// Calling windows. Which one is set depends on the constructor used, and the parameterless
        /// constructor sets neither. On close, only aaaw_ is called back, through
        /// reloadAggregationList.
        /// </summary>
        AddActorAttributeWindow aaaw_;
        AddImpliedFromToAttributeWindow aiftaw_;

        // list of potential agent attributes from where creating an attribute policy.
        List<Attribute> agentAttributes;
        /// <summary>
        /// Filled from the database by loadAttributesToCategoryList. The selection handlers search
        /// the agent, environmental and regulatory lists by name to find the Attribute behind a
        /// clicked entry.
        /// </summary>
        List<Attribute> functionalAttributes;
        List<Attribute> environmentalAttributes;
        List<Attribute> regulatoryAttributes;

        List<string> groupNames;
        List<string> actorNames;

        // to handle if (, )-then(, ) expressions
        ListDictionary if_rc_formula = new ListDictionary();
        /// <summary>
        /// Token log of the statement being built. Keys are "symbol_" or "attribute_" followed by
        /// comp_id, and values are the text appended to if_then_rc_tb; ListDictionary keeps them in
        /// insertion order.
        /// </summary>
        ListDictionary if_then_rc_formula = new ListDictionary();
        ListDictionary if_then_unless_rc_formula  = new ListDictionary();
        ListDictionary do_rc_formula = new ListDictionary();
        ListDictionary do_until_rc_formula = new ListDictionary();
        ListDictionary do_until_unless_rc_formula = new ListDictionary();
        
        /// <summary>
        /// Names of every attribute picked since the last clearAll, from all three lists combined.
        /// Its Count decides when "∩ " is inserted: the third pick sees Count 3 and is prefixed,
        /// while the first two are not.
        /// </summary>
        List<string> attList = new List<string>();
        /// <summary>
        /// Next numeric suffix for formula keys. ListDictionary.Add throws on a duplicate key, so
        /// the value is incremented after every Add. Only clearAll resets it to 1, and it empties
        /// the dictionaries in the same call.
        /// </summary>
        int comp_id = 1;

        /// <summary>
        /// Agent names of the cluster, loaded at the end of each constructor.
        /// </summary>
        List<string> agents;

        /// <summary>
        /// When both flags are true, a picked attribute is added as a new term; otherwise the
        /// handlers treat it as a parameter of an open expression. clearAll resets
        /// functionalSpecComplete to true but leaves groupfunctionalSpecComplete as it is.
        /// </summary>
        bool functionalSpecComplete = true;
        bool groupfunctionalSpecComplete = true;

        /// <summary>
        /// Parameters collected for the open expression. The handlers clear this list when it
        /// reaches three entries, and clearAll clears it as well.
        /// </summary>
        List<string> functionalParameters = new List<string>();
        List<string> groupFunctionalParameters = new List<string>();

        /// <summary>
        /// Only environmentalAttributes_lb_SelectionChanged assigns this, setting it to the
        /// environmental attribute whose name matched the pick. The agent and regulatory handlers
        /// read it to show a literal type in domain_l_t.
        /// </summary>
        Attribute selectedAttribute;
        /// <summary>
        /// Attribute whose aggregates are being edited. Only the two overloaded constructors set
        /// it; when it is set, closing the window reloads its aggregates.
        /// </summary>
        Attribute source_attribute_;

        /// <summary>
        /// False until the first attribute of a statement is added. That pick appends "⊨ (" and
        /// sets the flag, so later picks become terms inside the group. clearAll resets it.
        /// </summary>
        bool firstThenAttExe = false;

        /// <summary>
        /// Set to true by the first attribute pick and reset by clearAll.
        /// </summary>
        bool aggIfThenFirstCall = false;
        
        /// <summary>
        /// Holds one "(" entry for each group opened with "( " and not yet closed. Only its Count
        /// and its entries' number are used; autoCloseSymbols appends one ") " per entry.
        /// </summary>
        List<string> noOpenSym = new List<string>();


        /// <summary>
        /// Opens without a source attribute, so closing the window does not reload any aggregates.
        /// </summary>
        public AddAggregateFromToAttributeWindow1()
        {
            // InitializeComponent has to run first, because the loaders below fill list boxes that
            // are created from the XAML.
            InitializeComponent();

            this.Left = 20; this.Top = 25;

            agentAttributes = new List<Attribute>();
            functionalAttributes = new List<Attribute>();
            environmentalAttributes = new List<Attribute>();
            regulatoryAttributes = new List<Attribute>();

            actorNames = new List<string>(); groupNames = new List<string>();
            loadAttributesToCategoryList();
            reloadAggregationStatementsTable();
            agents=MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
        }

        //Allows to load the content of the selected aggregate attribute
        //created either in the add agent attribute window or in the add implied attribute window
        public AddAggregateFromToAttributeWindow1(AddActorAttributeWindow aaaw, Attribute source_attribute)
        {
            InitializeComponent();
            source_attribute_ = source_attribute;
            // Appends ':' and the source attribute's name to the title defined in XAML.
            this.Title += ":" + source_attribute.name;

            aaaw_ = aaaw;
            this.Left = 20; this.Top = 25;

            agentAttributes = new List<Attribute>();
            functionalAttributes = new List<Attribute>();
            environmentalAttributes = new List<Attribute>();
            regulatoryAttributes = new List<Attribute>();

            actorNames = new List<string>(); groupNames = new List<string>();
            loadAttributesToCategoryList();
            reloadAggregationStatementsTable();
            agents = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
        }
        /// <summary>
        /// Same setup as the actor-window overload, but the caller is kept in aiftaw_. aaaw_ stays
        /// null, so the close handler does not call reloadAggregationList.
        /// </summary>
        public AddAggregateFromToAttributeWindow1(AddImpliedFromToAttributeWindow aiftaw, Attribute source_attribute)
        {
            InitializeComponent();
            aiftaw_ = aiftaw;

            source_attribute_ = source_attribute;
            this.Title += ":" + source_attribute.name;

            this.Left = 20; this.Top = 25;

            agentAttributes = new List<Attribute>();
            functionalAttributes = new List<Attribute>();
            environmentalAttributes = new List<Attribute>();
            regulatoryAttributes = new List<Attribute>();
            actorNames = new List<string>(); groupNames = new List<string>();
            loadAttributesToCategoryList();

            reloadAggregationStatementsTable();
            agents = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
        }
       
        
        /// <summary>
        /// Closes all open groups at once. For each entry in noOpenSym it appends ") " to the box
        /// and records a matching token, then empties the list. With two open groups this appends
        /// ") ) " and uses two comp_id values.
        /// </summary>
        private void autoCloseSymbols()
        {
                foreach (string n in noOpenSym)
                {
                  
                    if_then_rc_tb.AppendText(") ");
                    if_then_rc_formula.Add("symbol_" + comp_id, ") ");
                    comp_id++;

                }
                noOpenSym = new List<string>();
        }

        private void Symbol_Auto_Close_Button_Click(object sender, RoutedEventArgs e)
        {
            autoCloseSymbols();
        }


        /// <summary>
        /// The clicked button's Content is the symbol text. ¬, ∧, V and ⊨ start a new bracketed
        /// operand. With no group open, the symbol is followed by "( " and noOpenSym gains an
        /// entry. With a group already open, ") " is emitted first, so the count of open groups
        /// stays the same. Example: starting empty, ∧ then ¬ gives "∧ ( ) ¬ ( " with one group
        /// open.
        /// </summary>
        private void Symbol_Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            String symbol;
            if (b.Content != null)
            {
                // Content is cast to String, so these buttons are expected to carry plain text
                // content.
                symbol = (String)b.Content;
                if (symbol != null)
                {

                    
                    if (symbol.Equals("¬") || symbol.Equals("∧")
                        || symbol.Equals("V") || symbol.Equals("⊨"))
                    {
                       


                            if (noOpenSym.Count > 0)
                            {
                                if_then_rc_tb.AppendText(") ");
                                if_then_rc_formula.Add("symbol_" + comp_id, ") ");
                                comp_id++;


                                if_then_rc_tb.AppendText(symbol + " ");
                                // The token stores the bare symbol, while the box receives the
                                // symbol followed by a space.
                                if_then_rc_formula.Add("symbol_" + comp_id, symbol);
                                comp_id++;

                                if_then_rc_tb.AppendText("( ");
                                if_then_rc_formula.Add("symbol_" + comp_id, "( ");
                                comp_id++;
                            }
                            else
                            {
                                if_then_rc_tb.AppendText(symbol + " ");
                                if_then_rc_formula.Add("symbol_" + comp_id, symbol);
                                comp_id++;

                                if_then_rc_tb.AppendText("( ");
                                if_then_rc_formula.Add("symbol_" + comp_id, "( ");
                                comp_id++;

                                noOpenSym.Add("(");
                            }

                    }
                    else
                    {
                        if_then_rc_tb.AppendText(symbol + " ");
                        if_then_rc_formula.Add("symbol_" + comp_id, symbol);
                        comp_id++;
                    }
                }
            }
        }

        private void Clear_Button_Click(object sender, RoutedEventArgs e)
        {
            clearAll();
        }
        
        /// <summary>
        /// Resets the builder to an empty statement: the box, the flags, pending parameters, open
        /// groups, picked attributes, every formula dictionary and the domain label. comp_id
        /// restarts at 1 together with emptying the dictionaries; without that, reused keys would
        /// make Add throw.
        /// </summary>
        private void clearAll()
        {
            clearFormulaBox();

            
            firstThenAttExe = false;
            aggIfThenFirstCall = false;

            functionalSpecComplete = true;
            functionalParameters = new List<string>();
            noOpenSym = new List<string>();

            attList = new List<string>();

            do_rc_formula.Clear();
            do_until_rc_formula.Clear();
            do_until_unless_rc_formula.Clear();
            if_rc_formula.Clear();
            if_then_rc_formula.Clear();
            if_then_unless_rc_formula.Clear();

            domain_l_t.Content = "";

            comp_id = 1;
        }
        private void clearFormulaBox()
        {
            // Replacing the FlowDocument discards all displayed content; the token dictionaries
            // are left untouched here.
            if_then_rc_tb.Document = new FlowDocument();
        }

        /// <summary>
        /// Reloads the four attribute categories for the cluster and binds fresh lists of names to
        /// the agent, environment and regulatory list boxes. The handlers later map a clicked name
        /// back to its Attribute by comparing name, and the first match wins.
        /// </summary>
        public void loadAttributesToCategoryList()
        {
            List<string> a_list = new List<string>();
            List<string> fl_list = new List<string>();
            List<string> el_list = new List<string>();
            List<string> rl_list = new List<string>();
            
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            functionalAttributes = MisUseAnObjectsDB.loadFunctionalAttributes(MainWindow.clusterName);
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            regulatoryAttributes = MisUseAnObjectsDB.loadRegulatoryAttributes(MainWindow.clusterName);

            foreach(Attribute attr in agentAttributes)
                a_list.Add(attr.name);
            
            agentAttributes_lb.ItemsSource = a_list;

            foreach(Attribute attr in environmentalAttributes)
                el_list.Add(attr.name);

            environmentAttributes_lb.ItemsSource = el_list;


            foreach(Attribute attr in regulatoryAttributes)
                rl_list.Add(attr.name);

            regulatoryAttributes_lb.ItemsSource = rl_list;
        }
        /// <summary>
        /// Saves what the box shows rather than the token dictionary: the whole document text with
        /// the trailing line break removed. When that text is empty, nothing is stored and no state
        /// is reset.
        /// </summary>
        private void add_policy_statement_b_Click(object sender, RoutedEventArgs e)
        {
            string if_then_str = "";   

            if (if_then_rc_tb.Document != null)
            {
                TextRange if_then_range = new TextRange(if_then_rc_tb.Document.ContentStart,
                    if_then_rc_tb.Document.ContentEnd);

                string if_then_str_a = if_then_range.Text;
                // Trim '\n' before '\r'. A trailing paragraph break comes out as "\r\n", and
                // trimming '\r' first would find '\n' at the end and remove nothing.
                if_then_str_a = if_then_str_a.TrimEnd('\n');
                if_then_str_a = if_then_str_a.TrimEnd('\r');

                if (if_then_str_a.Length > 0)
                {
                    if_then_str += if_then_str_a;

                }
            }

            if (if_then_str.Length > 0)
            {
                // The statement text itself is what is stored, and deletion later matches on that
                // same text.
                MisUseAnObjectsDB.addAggregationStatement(if_then_str, MainWindow.clusterName);

                reloadAggregationStatementsTable();

                // clearAll also replaces the document, so the full reset runs only after the save
                // and the list reload.
                clearFormulaBox();

                clearAll();

            }
        }

        
        /// <summary>
        /// Rebuilds policies_lb from the stored statements; a null result leaves the current items
        /// in place. Each entry is a horizontal panel holding a running number and the statement
        /// text. The statement is kept in the item's Tag and in its Delete menu item's Tag.
        /// </summary>
        private void reloadAggregationStatementsTable()
        {
            List<string> policies = PMisuseAn.io.MisUseAnObjectsDB.loadAllAggregationStatements(MainWindow.clusterName);

            if (policies != null)
            {
                policies_lb.Items.Clear();

                int c = 1;
              
                    foreach (String policy in policies)
                    {
                        ListBoxItem lbi = new ListBoxItem();
                        lbi.FontSize = 10.5;

                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;

                        ContentPresenter cp_n = new ContentPresenter();
                        cp_n.Content = c + ".";
                        c++;

                        ContentPresenter cp_t = new ContentPresenter();

                        // Items.Count is read before this item is added, so entries 1, 3, 5 and so
                        // on (indices 0, 2, 4) get the AliceBlue background.
                        if (policies_lb.Items.Count % 2 == 0)
                            lbi.Background = Brushes.AliceBlue;

                        cp_t.Content = policy;
                        cp_n.Width = 15;
                        // Subtracting 25 leaves room for the 15-wide number column plus a 10-unit
                        // margin.
                        cp_t.Width = policies_lb.Width - 25;

                        sp.Children.Add(cp_n);
                        sp.Children.Add(cp_t);

                        ContextMenu cm = new ContextMenu();
                        cm.Height = 64;
                        cm.Width = 136;

                        MenuItem del_mi = new MenuItem();
                        del_mi.Header = "Delete";
                        // The delete handler reads the statement from the sender's Tag, so each
                        // menu item carries its own statement.
                        del_mi.Tag = policy;

                        del_mi.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_aggregation_statement_b_Click));

                        del_mi.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        del_mi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        del_mi.FontSize = 12;
                        del_mi.Foreground = Brushes.DarkGreen;

                        BitmapImage btmap = new BitmapImage();
                        btmap.BeginInit();
                        // Pack URI to an image resource in the PMisuseAn assembly. Setting
                        // UriSource between BeginInit and EndInit lets the bitmap initialise once
                        // with that source.
                        Uri p = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                        btmap.UriSource = p;
                        btmap.EndInit();
                        System.Windows.Controls.Image i = new System.Windows.Controls.Image();
                        i.Source = btmap;
                        del_mi.Icon = i;

                        cm.Items.Add(del_mi);

                        lbi.ContextMenu = cm;
                        lbi.Content = sp;

                        lbi.Tag = policy;

                        policies_lb.Items.Add(lbi);
                       
                    }
                

            }
        }

        /// <summary>
        /// Asks for confirmation and returns on No. Otherwise it deletes the statement held in the
        /// clicked menu item's Tag, matched by its text within the current cluster, and rebuilds
        /// the list so the numbering and shading follow the new order.
        /// </summary>
        private void del_aggregation_statement_b_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msg = MessageBox.Show("Confirm delete...",
                                                           "Delete",
                                                           MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question);

            if (msg == MessageBoxResult.No)
                return;

            MenuItem mi = (MenuItem)sender;

            string if_th_str = (string)mi.Tag;

            PMisuseAn.io.MisUseAnObjectsDB.deleteAggregationStatement(if_th_str, MainWindow.clusterName);

            reloadAggregationStatementsTable();

        }

        /// <summary>
        /// Reports unbalanced brackets by counting entries whose value equals exactly "(" or
        /// exactly ")". With two "(" and one ")" it returns true; with equal counts it returns
        /// false. The result depends only on if_rc_formula, and null values are skipped.
        /// </summary>
        public bool missingBracket_if_rc_formula(string formula_statement_sub)
        {
            int c_c = 0;
            int o_c = 0;

            foreach (DictionaryEntry de in if_rc_formula)
            {
                if (de.Value != null && ((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (de.Value != null && ((String)de.Value).Equals(")"))
                        c_c++;
            }

            if (c_c == o_c)
                return false;

            return true;
        }

        /// <summary>
        /// Same count over if_then_rc_formula. Each value is cast to String and compared without a
        /// null check.
        /// </summary>
        public bool missingBracket_if_then_rc_formula(string formula_statement_sub)
        {
            int c_c = 0; int o_c = 0;

            foreach (DictionaryEntry de in if_then_rc_formula)
            {
                if (((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (((String)de.Value).Equals(")"))
                        c_c++;

            }
            if (c_c == o_c)
                return false;

            return true;
        }

        /// <summary>
        /// Same bracket count over if_then_unless_rc_formula.
        /// </summary>
        public bool missingBracket_if_then_unless_rc_formula(string formula_statement_sub)
        {
            int c_c = 0; int o_c = 0;

            foreach (DictionaryEntry de in if_then_unless_rc_formula)
            {
                if (((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (((String)de.Value).Equals(")"))
                        c_c++;

            }
            if (c_c == o_c)
                return false;

            return true;
        }

        // do-until
        public bool missingBracket_do_rc_formula(string formula_statement_sub)
        {
            int c_c = 0; int o_c = 0;

            foreach (DictionaryEntry de in do_rc_formula)
            {
                if (((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (((String)de.Value).Equals(")"))
                        c_c++;

            }
            if (c_c == o_c)
                return false;

            return true;
        }

        /// <summary>
        /// Same bracket count over do_until_rc_formula.
        /// </summary>
        public bool missingBracket_do_until_rc_formula(string formula_statement_sub)
        {
            int c_c = 0; int o_c = 0;

            foreach (DictionaryEntry de in do_until_rc_formula)
            {
                if (((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (((String)de.Value).Equals(")"))
                        c_c++;

            }
            if (c_c == o_c)
                return false;

            return true;
        }
        /// <summary>
        /// Same bracket count over do_until_unless_rc_formula.
        /// </summary>
        public bool missingBracket_do_until_unless_rc_formula(string formula_statement_sub)
        {
            int c_c = 0; int o_c = 0;

            foreach (DictionaryEntry de in do_until_unless_rc_formula)
            {
                if (((String)de.Value).Equals("("))
                    o_c++;
                else
                    if (((String)de.Value).Equals(")"))
                        c_c++;

            }
            if (c_c == o_c)
                return false;

            return true;
        }



        /// <summary>
        /// Handles a pick from the regulatory list. When no expression is open, the name becomes a
        /// term: the first pick of a statement is followed by "⊨ (", the second is appended
        /// plainly, and from the third on each gets "∩ " before it. For example, A, B and C give "A
        /// ⊨ ( B ∩ C ". Otherwise the name is taken as a parameter of the open expression.
        /// </summary>
        private void regulatoryAttributes_lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 at the end raises SelectionChanged again with no
            // selected item; this check ends that second call.
            if (regulatoryAttributes_lb.SelectedItem == null)
                return;

            string selectedValue = (string)regulatoryAttributes_lb.SelectedItem.ToString();


            
                // substitution and not formula construction
                if (functionalSpecComplete && groupfunctionalSpecComplete)
                {

                    attList.Add(selectedValue);

                    if (firstThenAttExe && attList.Count > 2)
                    {
                        if_then_rc_tb.AppendText("∩ ");
                        if_then_rc_formula.Add("symbol_" + comp_id, "∩ ");
                        comp_id++;
                    }
                
                        if_then_rc_tb.AppendText(selectedValue + " ");
                        if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                        comp_id++;

                    if (!firstThenAttExe)
                    {
                        
                            if_then_rc_tb.AppendText("⊨ ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "⊨ ");
                            comp_id++;
                            if_then_rc_tb.AppendText("( ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "( ");
                            comp_id++;

                            noOpenSym.Add("(");

                            firstThenAttExe = true;
                        
                    }

                    string domain = "";

                    List<string> predefined_domain = new List<string>();
                    // Finds the first regulatory attribute with the picked name and copies its
                    // domain values into the local list.
                    foreach (Attribute a in regulatoryAttributes)
                    {
                        if (a.name.Equals(selectedValue))
                        {
                            foreach (string str in a.domain)
                            {
                                predefined_domain.Add(str);

                            }

                            break;
                        }

                    }
                    // This handler does not assign selectedAttribute, so the label shows the
                    // literal type of the last environmental attribute matched, if there is one.
                    if (selectedAttribute != null)
                    {
                        domain_l_t.Content = domain + " " + selectedAttribute.literalType;

                    }
                    if (!aggIfThenFirstCall)
                    {
                        aggIfThenFirstCall = true;
                    }
                    else
                    {

                    }


                } // functional spec not ended, complete expression with the rest of parameters
                else
                {


                    // With only the group part open, a regulatory name is refused with a warning,
                    // and the method returns before the selection is reset.
                    if (functionalSpecComplete && !groupfunctionalSpecComplete)
                    {

                        MessageBox.Show(this,
                            "group expected.",
                            "Policy definition error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Warning,
                              MessageBoxResult.Cancel);

                        return;
                    }



                    if (!functionalSpecComplete && groupfunctionalSpecComplete)
                    {


                        // A pick is accepted as a parameter only when exactly one is already held.
                        // Reaching three parameters closes the expression with " )"; otherwise " ,
                        // " follows the name.
                        if (functionalParameters.Count() != 1)
                        {


                            MessageBox.Show(this,
                                "actor role/group expected.",
                                "Policy definition error",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Warning,
                                  MessageBoxResult.Cancel);

                            return;
                        }

                        functionalParameters.Add(selectedValue);

                        if (functionalParameters.Count() == 3)
                        {
                            functionalSpecComplete = true;

                            selectedValue += " )";

                            functionalParameters = new List<string>();
                        }
                        else
                        {
                            selectedValue += " , ";
                        }

                        if_then_rc_tb.AppendText(selectedValue + " ");
                        if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                        comp_id++;
                    }
                }


                // Resetting the selection allows the same name to be picked again, and it
                // re-enters this handler with a null item.
                regulatoryAttributes_lb.SelectedIndex = -1;

          
        }

        /// <summary>
        /// Same term and parameter logic as the regulatory handler, applied to agent attributes.
        /// attList and the "⊨ (" and "∩ " rules are shared, so terms picked from different lists
        /// join into one statement.
        /// </summary>
        private void agentAttributes_lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (agentAttributes_lb.SelectedItem == null)
                return;

            string selectedValue = (string)agentAttributes_lb.SelectedItem.ToString();


            // substitution and not formula construction
            if (functionalSpecComplete && groupfunctionalSpecComplete)
            {

                attList.Add(selectedValue);

                // The Count check includes this pick, which was just added, so "∩ " first appears
                // before the third attribute.
                if (firstThenAttExe && attList.Count > 2)
                {
                    if_then_rc_tb.AppendText("∩ ");
                    if_then_rc_formula.Add("symbol_" + comp_id, "∩ ");
                    comp_id++;
                }

                 if_then_rc_tb.AppendText(selectedValue + " ");
                    if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                    comp_id++;
                
                    if (!firstThenAttExe)
                    {
                    
                            if_then_rc_tb.AppendText("⊨ ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "⊨ ");
                            comp_id++;
                            if_then_rc_tb.AppendText("( ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "( ");
                            comp_id++;

                            noOpenSym.Add("(");
                            firstThenAttExe = true;


                       
                    }
                    string domain_str = "";
                    List<string> domain = new List<string>();

                    // The first agent attribute whose name matches ends the search.
                    foreach (Attribute a in agentAttributes)
                    {
                        if (a.name.Equals(selectedValue))
                        {



                            foreach (string value in a.domain)
                            {
                                domain.Add(value);
                            }
                            break;
                        }

                    }
                    // selectedAttribute comes from the environmental handler, not from this
                    // lookup.
                    if (selectedAttribute != null)
                    {

                        domain_l_t.Content = domain_str + " " + selectedAttribute.literalType;
                    }

                    if (!aggIfThenFirstCall)
                    {
                        aggIfThenFirstCall = true;
                    }
                    else
                    {

                    }


                } // functional spec not ended, complete expression with the rest of parameters
                else
                {


                    if (functionalSpecComplete && !groupfunctionalSpecComplete)
                    {

                        MessageBox.Show(this,
                            "group expected.",
                            "Policy definition error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Warning,
                              MessageBoxResult.Cancel);

                        return;
                    }



                    if (!functionalSpecComplete && groupfunctionalSpecComplete)
                    {


                        // Same parameter rule: exactly one parameter must already be held, and
                        // three parameters close the expression.
                        if (functionalParameters.Count() != 1)
                        {


                            MessageBox.Show(this,
                                "actor role/group expected.",
                                "Policy definition error",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Warning,
                                  MessageBoxResult.Cancel);

                            return;
                        }

                        functionalParameters.Add(selectedValue);

                        if (functionalParameters.Count() == 3)
                        {
                            functionalSpecComplete = true;

                            selectedValue += " )";

                            functionalParameters = new List<string>();
                        }
                        else
                        {
                            selectedValue += " , ";
                        }

                        if_then_rc_tb.AppendText(selectedValue + " ");
                        if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                        comp_id++;
                    }
                }

            

            // Resetting the selection re-enters the handler with a null item, which the check at
            // the top ignores.
            agentAttributes_lb.SelectedIndex = -1;

        }

        /// <summary>
        /// Same flow as the other two handlers. It also stores the matched environmental attribute
        /// in selectedAttribute, which the agent and regulatory handlers read for the domain label.
        /// </summary>
        private void environmentalAttributes_lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (environmentAttributes_lb.SelectedItem == null)
                return;

            string selectedValue = (string)environmentAttributes_lb.SelectedItem.ToString();

            // substitution and not formula construction
            if (functionalSpecComplete && groupfunctionalSpecComplete)
            {
                attList.Add(selectedValue);

                if (firstThenAttExe && attList.Count > 2)
                {
                    if_then_rc_tb.AppendText("∩ ");
                    if_then_rc_formula.Add("symbol_" + comp_id, "∩ ");
                    comp_id++;
                }
               
                    if_then_rc_tb.AppendText(selectedValue + " ");
                    if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                    comp_id++;
                
                    if (!firstThenAttExe)
                    {
                        
                            if_then_rc_tb.AppendText("⊨ ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "⊨ ");
                            comp_id++;
                            if_then_rc_tb.AppendText("( ");
                            if_then_rc_formula.Add("symbol_" + comp_id, "( ");
                            comp_id++;

                            noOpenSym.Add("(");

                            firstThenAttExe = true;

                       
                    }

                    string domain_str = "";
                    string literalDomainString = "";
                    List<string> domain_list = new List<string>();

                    foreach (Attribute a in environmentalAttributes)
                    {
                        if (a.name.Equals(selectedValue))
                        {
                            // The first name match is stored and ends the loop. If no name
                            // matches, selectedAttribute keeps its earlier value.
                            selectedAttribute = a;

                            foreach (string value in a.domain)
                                domain_list.Add(value);

                            break;
                        }

                    }
                    // The label shows the literal type, and the tooltip gets the local
                    // literalDomainString.
                    domain_l_t.Content = domain_str + " " + selectedAttribute.literalType;
                    domain_l_t.ToolTip = literalDomainString;
                    if (!aggIfThenFirstCall)
                    {
                        aggIfThenFirstCall = true;
                    }
                    else
                    {

                    }



                } // functional spec not ended, complete expression with the rest of parameters
                else
                {

                    if (functionalSpecComplete && !groupfunctionalSpecComplete)
                    {

                        MessageBox.Show(this,
                            "group expected.",
                            "Policy definition error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Warning,
                              MessageBoxResult.Cancel);

                        return;
                    }



                    // Parameter mode, with the same acceptance rule as the other handlers: exactly
                    // one parameter already held.
                    if (!functionalSpecComplete && groupfunctionalSpecComplete)
                    {


                        if (functionalParameters.Count() != 1)
                        {


                            MessageBox.Show(this,
                                "actor role/group expected.",
                                "Policy definition error",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Warning,
                                  MessageBoxResult.Cancel);

                            return;
                        }

                        functionalParameters.Add(selectedValue);

                        if (functionalParameters.Count() == 3)
                        {
                            functionalSpecComplete = true;
                            // This handler closes with " ) ", including a trailing space.
                            selectedValue += " ) ";

                            functionalParameters = new List<string>();
                        }
                        else
                        {
                            selectedValue += " , ";
                        }

                        if_then_rc_tb.AppendText(selectedValue + " ");
                        if_then_rc_formula.Add("attribute_" + comp_id, selectedValue);
                        comp_id++;

                    }
                }


         

            // Resetting the selection re-enters this handler with a null item, which the first
            // check ignores.
            environmentAttributes_lb.SelectedIndex = -1;
        }

        /// <summary>
        /// When a source attribute was given, loads its aggregate attributes for the cluster
        /// through MisUseAnObjectsDB. If the window came from AddActorAttributeWindow, that window
        /// then reloads its aggregation list for the attribute. The window closes in every case.
        /// </summary>
        private void Select_AggregationClose_Button_Click(object sender, RoutedEventArgs e)
        {
            if (source_attribute_ != null)
            {



                PMisuseAn.io.MisUseAnObjectsDB.loadAggregateAttributes((Attribute)source_attribute_,
                    MainWindow.clusterName);

                if (aiftaw_ != null)
                {
                }
                else
                    if (aaaw_ != null)
                    {
                        aaaw_.reloadAggregationList(source_attribute_);
                    }
            }

            Close();

            
        }
    }
}
