/*
 * Lets the user edit a MitigationReferences object for one state machine by moving its states and
 * transitions between an available list and an ordered reference list. The machine's states and
 * transitions come from MisUseAnObjectsDB for machineName_ and MainWindow.clusterName. Entries
 * already in m_ref_ go to state_mitigation_ref_lb or transitions_mitigation_lb, and the rest go to
 * states_lb or transitions_lb. Each list item carries a chain of Tags: the ListBoxItem's Tag is a
 * StackPanel, the panel's Tag is the model State or Transition, and each action row is a
 * ContentPresenter whose Tag is a CheckBox tagged with its Action. Each add, remove or move button
 * changes m_ref_ right away, then renumbers mitigationSeqRefIndex from the order of the reference
 * list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for MitigationReferenceWindow.xaml
    /// </summary>
    public partial class MitigationReferenceWindow : Window
    {
        private AddStateMachineWindow asw_;
        /// <summary>
        /// Changed directly by the add and remove handlers through its add and remove methods, and
        /// read by both load methods to decide which list each entry starts in.
        /// </summary>
        private MitigationReferences m_ref_;
        /// <summary>
        /// Machine whose states and transitions loadStates and loadTransitions fetch from
        /// MisUseAnObjectsDB.
        /// </summary>
        private string machineName_;

        public MitigationReferenceWindow(AddStateMachineWindow asw, MitigationReferences m_ref, string machineName, string entityName)
        {
            InitializeComponent();

            asw_ = asw;
            m_ref_ = m_ref;
            machineName_ = machineName;
            // Appends the entity name in parentheses to the Title set by the XAML.
            this.Title += "(" + entityName + ")";

            // The two loads fill separate list boxes and do not depend on each other's results.
            loadStates();
            loadTransitions();
        }

        /// <summary>
        /// Same setup as the constructor above, without an AddStateMachineWindow, so asw_ stays
        /// null.
        /// </summary>
        public MitigationReferenceWindow(MitigationReferences m_ref, string machineName, string entityName)
        {
            InitializeComponent();
            m_ref_ = m_ref;
            machineName_ = machineName;
            this.Title += "(" + entityName + ")";

            loadStates();
            loadTransitions();
        }

        /// <summary>
        /// Moves the selected reference item back to states_lb. It removes the item's State from
        /// m_ref_, along with each action whose box is ticked; in reference items those ticks show
        /// which actions are referenced.
        /// </summary>
        void remove_state_b_Click(object sender, RoutedEventArgs e)
        {


            ListBoxItem lbi = (ListBoxItem)state_mitigation_ref_lb.SelectedItem;
            if (lbi != null)
            {
                StackPanel state = (StackPanel)lbi.Tag;
                State state_ = (State)state.Tag;
                m_ref_.removeState(state_);

                // The first child is the name presenter, which has no Tag, so the cast gives null
                // and the null check skips it; only action rows carry a CheckBox.
                foreach (ContentPresenter cPresenter in state.Children)
                {
                    CheckBox cBox = (CheckBox)cPresenter.Tag;
                    if (cBox != null)
                    {
                        if (cBox.IsChecked == true)
                        {
                            PMisuseAn.behaviour.model.Action action = (PMisuseAn.behaviour.model.Action)cBox.Tag;
                            m_ref_.removeAction(action);
                        }

                    }

                }


                state_mitigation_ref_lb.Items.Remove(lbi);
                states_lb.Items.Add(lbi);
                // Renumbers the items that remain so their indexes stay contiguous, e.g. removing
                // the middle one of three shifts the last from 2 to 1.
                updateStateRefSeqIndex();
            }
        }

        /// <summary>
        /// Moves the selected available item into the reference list and adds its State and each
        /// ticked action to m_ref_. When an item built by loadStates's second pass is selected,
        /// states_lb_Item_selected clears the ticks on every other available item.
        /// </summary>
        void add_state_b_Click(object sender, RoutedEventArgs e)
        {

            ListBoxItem lbi = (ListBoxItem)states_lb.SelectedItem;
            if (lbi != null)
            {
                StackPanel state = (StackPanel)lbi.Tag;
                State state_ = (State)state.Tag;
                // The item is still in states_lb at this point, so IndexOf on the reference list
                // returns -1; updateStateRefSeqIndex after the move sets the real position on the
                // same-named state in m_ref_.states.
                int seqNumberToUse = state_mitigation_ref_lb.Items.IndexOf(lbi);
                state_.mitigationSeqRefIndex = seqNumberToUse;
                m_ref_.addState(state_);

                foreach (ContentPresenter cPresenter in state.Children)
                {
                    CheckBox cBox = (CheckBox)cPresenter.Tag;
                    if (cBox != null)
                    {
                        if (cBox.IsChecked == true)
                        {
                            PMisuseAn.behaviour.model.Action action = (PMisuseAn.behaviour.model.Action)cBox.Tag;
                            m_ref_.addAction(action);
                        }

                    }

                }

                // Appended at the end, so a newly added state gets the last sequence index.
                states_lb.Items.Remove(lbi);
                state_mitigation_ref_lb.Items.Add(lbi);
                updateStateRefSeqIndex();

            }

        }

        /// <summary>
        /// Writes each reference item's list position into mitigationSeqRefIndex of the first state
        /// in m_ref_.states with the same name, so the stored order follows the order on screen. An
        /// item whose name matches no state in m_ref_ changes nothing. Called after every change to
        /// state_mitigation_ref_lb.
        /// </summary>
        public void updateStateRefSeqIndex()
        {
            foreach (ListBoxItem lbi in state_mitigation_ref_lb.Items)
            {
                if (lbi != null)
                {
                    // IndexOf gives this item's position because each ListBoxItem instance appears
                    // only once in the list.
                    int index = state_mitigation_ref_lb.Items.IndexOf(lbi);
                    StackPanel sp = (StackPanel)lbi.Tag;
                    State state_ = (State)sp.Tag;
                    foreach (State state__ in m_ref_.states)
                    {
                        if (state__.name.Equals(state_.name))
                        {
                            state__.mitigationSeqRefIndex = index;
                            break;
                        }
                    }
                }

            }
        }

        public void updateTransitionRefSeqIndex()
        {
            foreach (ListBoxItem lbi in transitions_mitigation_lb.Items)
            {
                if (lbi != null)
                {
                    int index = transitions_mitigation_lb.Items.IndexOf(lbi);
                    StackPanel sp = (StackPanel)lbi.Tag;
                    PMisuseAn.behaviour.model.Transition trans = (PMisuseAn.behaviour.model.Transition)sp.Tag;
                    foreach (PMisuseAn.behaviour.model.Transition trans_ in m_ref_.transitions)
                    {
                        if (trans_.transitionName.Equals(trans.transitionName))
                        {
                            trans_.mitigationSeqRefIndex = index;
                            break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Moves the selected reference item up one place, wrapping the top item to the bottom,
        /// then renumbers. With three items, index 0 is removed, leaving two, and is reinserted at
        /// itemCount - 1 = 2, the new end.
        /// </summary>
        void move_state_ref_item_up_b_Click(object sender, RoutedEventArgs e)
        {
            object item = state_mitigation_ref_lb.SelectedItem;

            if (item != null)
            {
                int seqIndex = state_mitigation_ref_lb.Items.IndexOf(item);
                int itemCount = state_mitigation_ref_lb.Items.Count;
                if (seqIndex == 0)
                {
                    state_mitigation_ref_lb.Items.Remove(item);
                    state_mitigation_ref_lb.Items.Insert(itemCount - 1, item);
                    state_mitigation_ref_lb.SelectedIndex = itemCount - 1;
                }
                else
                {
                    state_mitigation_ref_lb.Items.Remove(item);
                    state_mitigation_ref_lb.Items.Insert(seqIndex - 1, item);
                    state_mitigation_ref_lb.SelectedIndex = seqIndex - 1;
                }

                updateStateRefSeqIndex();
            }
        }

        /// <summary>
        /// Mirror of the up move: the bottom item wraps to the top and any other item moves down
        /// one. With three items, index 2 goes to 0, and index 1 is removed and reinserted at 2.
        /// </summary>
        void move_state_ref_item_down_b_Click(object sender, RoutedEventArgs e)
        {
            object item = state_mitigation_ref_lb.SelectedItem;

            if (item != null)
            {
                int seqIndex = state_mitigation_ref_lb.Items.IndexOf(item);
                int itemCount = state_mitigation_ref_lb.Items.Count;
                if (seqIndex == itemCount - 1)
                {
                    state_mitigation_ref_lb.Items.Remove(item);
                    state_mitigation_ref_lb.Items.Insert(0, item);
                    state_mitigation_ref_lb.SelectedIndex = 0;
                }
                else
                {
                    state_mitigation_ref_lb.Items.Remove(item);
                    state_mitigation_ref_lb.Items.Insert(seqIndex + 1, item);
                    state_mitigation_ref_lb.SelectedIndex = seqIndex + 1;
                }

                updateStateRefSeqIndex();
            }
        }

        /// <summary>
        /// Finds where loadStates should insert state_ in the reference list it is building, so the
        /// items stay sorted by their stored mitigationSeqRefIndex. The result is one past the last
        /// listed item whose index is lower than state_'s, or 0 if there is none. Example: listed
        /// indexes 0 and 2 with state_ at 1 give 1, between them; state_ at 3 gives 2, the end.
        /// </summary>
        public int getStateIndex(State state_)
        {
            int seqIndex = 0;
            foreach (ListBoxItem lbi in state_mitigation_ref_lb.Items)
            {
                if (lbi != null)
                {
                    int index = state_mitigation_ref_lb.Items.IndexOf(lbi);
                    StackPanel sp = (StackPanel)lbi.Tag;
                    State state__ = (State)sp.Tag;
                    if (state__.mitigationSeqRefIndex >= state_.mitigationSeqRefIndex)
                    {
                        if (seqIndex > index)
                        {
                            seqIndex = index;
                            if (seqIndex < 0) seqIndex = 0;
                        }
                    }
                    else
                    {
                        seqIndex = index + 1;
                    }
                }

            }

            return seqIndex;
        }

        /// <summary>
        /// Rebuilds both state lists from scratch. The first pass makes reference items for
        /// m_ref_.states, ticking each action whose name and stateName match an entry in
        /// m_ref_.actions, and inserts them in stored order. The second pass lists each database
        /// state whose name is not in m_ref_.states as an available item, with unticked boxes and
        /// the selection handler.
        /// </summary>
        public void loadStates()
        {
            List<State> allStates = MisUseAnObjectsDB.loadAllStates(machineName_, MainWindow.clusterName);
            states_lb.Items.Clear();
            state_mitigation_ref_lb.Items.Clear();
            foreach (State state in m_ref_.states)
            {
                State state_ = state;

                ListBoxItem lbi = new ListBoxItem();

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Vertical;
                ContentPresenter sPresenter = new ContentPresenter();
                sPresenter.Content = state_.name;
                sp.Children.Add(sPresenter);

                foreach (PMisuseAn.behaviour.model.Action action in state_.actions)
                {
                    PMisuseAn.behaviour.model.Action action_ = action;
                    CheckBox acb = new CheckBox();
                    acb.Content = action_.name; acb.Tag = action_;
                    foreach (PMisuseAn.behaviour.model.Action action__ in m_ref_.actions)
                    {
                        if (action__.name == action_.name && action__.stateName == action_.stateName)
                        {
                            acb.IsChecked = true; break;
                        }
                    }

                    ContentPresenter acbPresenter = new ContentPresenter();
                    acbPresenter.Content = acb; acbPresenter.Tag = acb;

                    sp.Children.Add(acbPresenter);
                }

                int seqIndex = getStateIndex(state_);

                sp.Tag = state_;
                // Reference panels stay disabled, so their check boxes only show which actions are
                // referenced and cannot be changed here.
                sp.IsEnabled = false;
                lbi.Content = sp; lbi.Tag = sp;
                // getStateIndex returns at most Items.Count, and Insert at Count appends, so each
                // item lands at its sorted position.
                if (state_mitigation_ref_lb.Items.IsEmpty || state_mitigation_ref_lb.Items.Count <= seqIndex - 1)
                {
                    state_mitigation_ref_lb.Items.Add(lbi);
                }
                else
                {
                    state_mitigation_ref_lb.Items.Insert(seqIndex, lbi);
                }

            }

            // Renumbers the loaded items to their display positions, e.g. stored indexes 2, 5, 9
            // become 0, 1, 2.
            updateStateRefSeqIndex();

            foreach (State state in allStates)
            {
                State state_ = state;
                bool found = false;
                // Matched by name only, so a database state that shares a referenced state's name
                // is not listed as available.
                foreach (State state__ in m_ref_.states)
                {

                    if (state__.name == state_.name)
                    {
                        found = true;
                    }
                }

                if (!found)
                {

                    ListBoxItem lbi = new ListBoxItem();

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Vertical;
                    ContentPresenter sPresenter = new ContentPresenter();
                    sPresenter.Content = state_.name;
                    sp.Children.Add(sPresenter);

                    foreach (PMisuseAn.behaviour.model.Action action in state_.actions)
                    {
                        PMisuseAn.behaviour.model.Action action_ = action;
                        CheckBox acb = new CheckBox();
                        acb.Content = action_.name; acb.Tag = action_;

                        ContentPresenter acbPresenter = new ContentPresenter();
                        acbPresenter.Content = acb; acbPresenter.Tag = acb;

                        sp.Children.Add(acbPresenter);
                    }

                    sp.Tag = state_;
                    // Disabled until the item is selected; states_lb_Item_selected enables the
                    // panel so its actions can be ticked.
                    sp.IsEnabled = false;
                    lbi.Content = sp; lbi.Tag = sp;

                    // Only items built in this pass get the selection handler.
                    lbi.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(states_lb_Item_selected));

                    states_lb.Items.Add(lbi);
                }
            }
        }

        /// <summary>
        /// Enables the selected available item's panel. Every other available item with a different
        /// name has its ticks cleared and is disabled, so the ticked actions that add_state_b_Click
        /// reads belong to the selected state.
        /// </summary>
        void states_lb_Item_selected(object sender, RoutedEventArgs e)
        {
            ListBoxItem lbi = (ListBoxItem)sender;
            StackPanel sp = (StackPanel)lbi.Tag;
            State state = (State)sp.Tag;

            sp.IsEnabled = true;

            foreach (ListBoxItem _lbi in states_lb.Items)
            {
                StackPanel _sp = (StackPanel)_lbi.Tag;
                State _state = (State)_sp.Tag;
                if (!(_state.name.Equals(state.name)))
                {
                    foreach (ContentPresenter _ctnPresenter in _sp.Children)
                    {
                        CheckBox _cb_ = (CheckBox)_ctnPresenter.Tag;
                        if (_cb_ != null)
                        {
                            _cb_.IsChecked = false;
                        }

                    }

                    _sp.IsEnabled = false;

                }
            }

        }

        /// <summary>
        /// Moves the selected transition into the reference list and m_ref_, then renumbers;
        /// transitions have no actions, so nothing else is copied.
        /// </summary>
        void add_transition_b_Click(object sender, RoutedEventArgs e)
        {

            ListBoxItem lbi = (ListBoxItem)transitions_lb.SelectedItem;
            if (lbi != null)
            {
                StackPanel state = (StackPanel)lbi.Tag;
                PMisuseAn.behaviour.model.Transition state_ = (PMisuseAn.behaviour.model.Transition)state.Tag;

                m_ref_.addTransition(state_);

                transitions_lb.Items.Remove(lbi);
                transitions_mitigation_lb.Items.Add(lbi);
                updateTransitionRefSeqIndex();
            }

        }

        /// <summary>
        /// Reverse of the add: removes the transition from m_ref_, returns the item to
        /// transitions_lb and renumbers the rest.
        /// </summary>
        void remove_transition_b_Click(object sender, RoutedEventArgs e)
        {

            ListBoxItem lbi = (ListBoxItem)transitions_mitigation_lb.SelectedItem;
            if (lbi != null)
            {
                StackPanel state = (StackPanel)lbi.Tag;
                PMisuseAn.behaviour.model.Transition trans = (PMisuseAn.behaviour.model.Transition)state.Tag;
                m_ref_.removeTransition(trans);

                transitions_mitigation_lb.Items.Remove(lbi);
                transitions_lb.Items.Add(lbi);
                updateTransitionRefSeqIndex();
            }

        }

        /// <summary>
        /// Same placement rule as getStateIndex, applied to transitions_mitigation_lb: one past the
        /// last listed transition whose mitigationSeqRefIndex is lower than trans_'s, or 0.
        /// </summary>
        public int getTransitionIndex(PMisuseAn.behaviour.model.Transition trans_)
        {
            int seqIndex = 0;
            foreach (ListBoxItem lbi in transitions_mitigation_lb.Items)
            {
                if (lbi != null)
                {
                    int index = transitions_mitigation_lb.Items.IndexOf(lbi);
                    StackPanel sp = (StackPanel)lbi.Tag;
                    PMisuseAn.behaviour.model.Transition trans__ = (PMisuseAn.behaviour.model.Transition)sp.Tag;
                    if (trans__.mitigationSeqRefIndex >= trans_.mitigationSeqRefIndex)
                    {
                        if (seqIndex > index)
                        {
                            seqIndex = index;
                            if (seqIndex < 0) seqIndex = 0;
                        }
                    }
                    else
                    {
                        seqIndex = index + 1;
                    }
                }

            }

            return seqIndex;
        }

        /// <summary>
        /// Same wrap-around move as for states: the top transition goes to the bottom.
        /// </summary>
        void move_transition_ref_item_up_b_Click(object sender, RoutedEventArgs e)
        {
            object item = transitions_mitigation_lb.SelectedItem;

            if (item != null)
            {
                int seqIndex = transitions_mitigation_lb.Items.IndexOf(item);
                int itemCount = transitions_mitigation_lb.Items.Count;
                if (seqIndex == 0)
                {
                    transitions_mitigation_lb.Items.Remove(item);
                    transitions_mitigation_lb.Items.Insert(itemCount - 1, item);
                    transitions_mitigation_lb.SelectedIndex = itemCount - 1;
                }
                else
                {
                    transitions_mitigation_lb.Items.Remove(item);
                    transitions_mitigation_lb.Items.Insert(seqIndex - 1, item);
                    transitions_mitigation_lb.SelectedIndex = seqIndex - 1;
                }

                updateTransitionRefSeqIndex();
            }
        }

        /// <summary>
        /// The bottom transition wraps to the top, and any other moves down one.
        /// </summary>
        void move_transition_ref_item_down_b_Click(object sender, RoutedEventArgs e)
        {
            object item = transitions_mitigation_lb.SelectedItem;

            if (item != null)
            {
                int seqIndex = transitions_mitigation_lb.Items.IndexOf(item);
                int itemCount = transitions_mitigation_lb.Items.Count;
                if (seqIndex == itemCount - 1)
                {
                    transitions_mitigation_lb.Items.Remove(item);
                    transitions_mitigation_lb.Items.Insert(0, item);
                    transitions_mitigation_lb.SelectedIndex = 0;
                }
                else
                {
                    transitions_mitigation_lb.Items.Remove(item);
                    transitions_mitigation_lb.Items.Insert(seqIndex + 1, item);
                    transitions_mitigation_lb.SelectedIndex = seqIndex + 1;
                }

                updateTransitionRefSeqIndex();
            }
        }


        /// <summary>
        /// Rebuilds both transition lists the way loadStates does for states. Each item shows
        /// name(startState,endState,associatedEevent), then one indented line per policy statement
        /// whose id equals one of the transition's policyIDs, then a blank spacer line. Referenced
        /// transitions are inserted in stored order and renumbered; the rest, matched by
        /// transitionName, go to transitions_lb.
        /// </summary>
        public void loadTransitions()
        {

            List<PMisuseAn.behaviour.model.Transition> allStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(machineName_, MainWindow.clusterName);

            // Policy Statements
            List<Policy> policyStatements = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);

            transitions_lb.Items.Clear();
            transitions_mitigation_lb.Items.Clear();

            foreach (PMisuseAn.behaviour.model.Transition trans in m_ref_.transitions)
            {
                PMisuseAn.behaviour.model.Transition trans_ = trans;
                string transText = trans_.transitionName + "(" + trans_.startState + "," + trans_.endState + "," + trans_.associatedEevent + ")";
                ListBoxItem lbi = new ListBoxItem();

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Vertical;
                ContentPresenter transPresenter = new ContentPresenter();
                transPresenter.Content = transText;
                sp.Children.Add(transPresenter);

                foreach (string p in trans_.policyIDs)
                {
                    string policy = p;

                    foreach (Policy ps in policyStatements)
                    {
                        Policy ps_ = ps;

                        // A policy id that matches several loaded Policy entries adds a line for
                        // each, and an id with no match adds nothing.
                        if (ps_.id.Equals(policy))
                        {
                            ContentPresenter policyPresenter = new ContentPresenter();
                            policyPresenter.Content = "     " + ps_.statement;
                            sp.Children.Add(policyPresenter);
                        }

                    }

                }

                ContentPresenter transPresenter2 = new ContentPresenter();
                transPresenter2.Content = "     ";
                sp.Children.Add(transPresenter2);

                int seqIndex = getTransitionIndex(trans_);

                sp.Tag = trans_;
                lbi.Content = sp; lbi.Tag = sp;

                // As in loadStates, getTransitionIndex returns at most the item count, so Insert
                // keeps the list in stored order.
                if (transitions_mitigation_lb.Items.IsEmpty || transitions_mitigation_lb.Items.Count <= seqIndex - 1)
                {
                    transitions_mitigation_lb.Items.Add(lbi);
                }
                else
                {
                    transitions_mitigation_lb.Items.Insert(seqIndex, lbi);
                }


            }

            updateTransitionRefSeqIndex();

            foreach (PMisuseAn.behaviour.model.Transition trans in allStateTransitions)
            {
                PMisuseAn.behaviour.model.Transition trans_ = trans;
                bool found = false;
                foreach (PMisuseAn.behaviour.model.Transition trans__ in m_ref_.transitions)
                {

                    // Matched by transitionName only.
                    if (trans_.transitionName == trans__.transitionName)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    string transText = trans_.transitionName + "(" + trans_.startState + "," + trans_.endState + "," + trans_.associatedEevent + ")";
                    ListBoxItem lbi = new ListBoxItem();

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Vertical;
                    ContentPresenter transPresenter = new ContentPresenter();
                    transPresenter.Content = transText;
                    sp.Children.Add(transPresenter);

                    foreach (string p in trans_.policyIDs)
                    {
                        string policy = p;

                        foreach (Policy ps in policyStatements)
                        {
                            Policy ps_ = ps;

                            if (ps_.id.Equals(policy))
                            {
                                ContentPresenter policyPresenter = new ContentPresenter();
                                policyPresenter.Content = "     " + ps_.statement;
                                sp.Children.Add(policyPresenter);
                            }

                        }

                    }

                    ContentPresenter transPresenter2 = new ContentPresenter();
                    transPresenter2.Content = "     ";
                    sp.Children.Add(transPresenter2);

                    sp.Tag = trans_;
                    lbi.Content = sp; lbi.Tag = sp;

                    transitions_lb.Items.Add(lbi);
                }
            }
        }


        /// <summary>
        /// Only closes the window; each change was already written to m_ref_ by the button that
        /// made it.
        /// </summary>
        void state_action_update_b_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }



    }
}
