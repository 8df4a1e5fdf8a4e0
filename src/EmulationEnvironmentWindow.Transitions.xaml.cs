/*
 * Manages the transition editor of the emulation window, which adds, updates and deletes the state
 * transitions of the source agent's assigned machine, and also fills the domain attribute list.
 * Each transition handler reads the name text box and the start-state, end-state and event combo
 * boxes, rejects empty fields, writes through MisUseAnObjectsDB, and keeps the transitions tree in
 * step by adding or removing a TreeViewItem whose Tag is a comma-joined key. The shared
 * newStateTransition field carries the transition between handlers. After each completed operation
 * it is replaced by a fresh Transition bound to the current machine and cluster.
 * allExistingStateTransitions caches the list used for duplicate-name checks, and each transition
 * handler ends by clearing the inputs, hiding the editor controls and redrawing the state machine
 * graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window
    {
        /// <summary>
        /// Creates a transition from the editor fields, stores it, adds a matching tree item with
        /// its context menu, then resets the editor. Validation failures and duplicate names show a
        /// message and return before anything is stored.
        /// </summary>
        private void apply_new_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            // Trim already strips surrounding whitespace including CR and LF, so "  t1\r\n"
            // becomes "t1". The combo box texts below are not trimmed, so a value of only spaces
            // passes their checks.
            String transitionName = new_ent_name_tb.Text;
            transitionName = transitionName.Trim();
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            String startState = start_state_cb.Text;
            String endState = end_state_cb.Text;
            String associatedEvent = associated_event_cb.Text;
            // Count() here is the LINQ character count, so this is an empty-string test. Each
            // check shows its own message and stops at the first empty field.
            if (transitionName.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "Transition name field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (startState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "start state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (endState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "end state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (associatedEvent.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "associated event field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Duplicates are judged by name alone within the machine, so "t1" from s0 to s1 blocks
            // a second "t1" even with different states or event.
            if (existingStateTransition(transitionName))
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, transitionName + " already exist", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // When no transition is pending, one is created and bound to the agent's machine and
            // the current cluster before the field values are copied in.
            if (newStateTransition == null)
            {
                newStateTransition = new PMisuseAn.behaviour.model.Transition();
                newStateTransition.machineName = source_agent.assignedMachine.machineName;
                newStateTransition.clusterName = MainWindow.clusterName;
            }
            newStateTransition.transitionName = transitionName;
            newStateTransition.startState = startState;
            newStateTransition.endState = endState;
            newStateTransition.associatedEevent = associatedEvent;
            // IsChecked is a nullable bool, so an indeterminate (null) checkbox counts as not
            // callable.
            if (isCallableTransition_cb.IsChecked == true)
            {
                newStateTransition.isCallable = true;
            }
            else
            {
                newStateTransition.isCallable = false;
            }

            // After the save the cache is set to null so the next existingStateTransition call
            // reloads from the store and sees this new name.
            MisUseAnObjectsDB.addStateTransitionDB(newStateTransition, MainWindow.clusterName);
            allExistingStateTransitions = null;

            // Key stored in the item's Tag, e.g. name t1, machine m, states s0 and s1, event e
            // gives "t1,m,s0,s1,e". The delete handler splits this on commas and reads the five
            // fields by position, so the order must stay as it is.
            String transitionTag = newStateTransition.transitionName + "," + newStateTransition.machineName + "," + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent;
            // Text shown in the tree, e.g. "t1(s0,s1,e)".
            String transitionHeader = newStateTransition.transitionName + "(" + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent + ")";
            if (!transitions.Items.Contains(transitionHeader))
            {
                TreeViewItem transtionItem = new TreeViewItem();
                transtionItem.Header = transitionHeader;
                transtionItem.Tag = transitionTag;
                // Selecting the item routes to transition_TreeViewItem_Selected, which receives
                // the item and its Tag.
                transtionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                // OrangeRed marks a misuse point, and the Green set below overrides it whenever
                // mitigation references exist, so green wins for a misuse point with references.
                if (newStateTransition.isMisusePoint)
                {
                    transtionItem.Background = Brushes.OrangeRed;
                }

                // References are looked up by transition name, machine and cluster, and isEmpty
                // decides both the green background and the checked state of the menu entry.
                MitigationReferences refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(newStateTransition.transitionName, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                if (!refs.isEmpty)
                {
                    transtionItem.Background = Brushes.Green;
                }

                ContextMenu cm = new ContextMenu();
                cm.Height = 60;
                cm.Width = 150;

                MenuItem setMisusePoint = new MenuItem();
                setMisusePoint.Header = "misuse point";
                setMisusePoint.Tag = transitionTag;

                // IsChecked is set before the handlers are attached, so restoring the stored state
                // does not raise the Checked event into misuse_point_transition_clicked.
                if (newStateTransition.isMisusePoint)
                {
                    setMisusePoint.IsChecked = true;
                }
                setMisusePoint.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                // Checked and Unchecked both go to the same handler, so it receives both
                // directions of the toggle and gets the transition key from the menu item's Tag.
                setMisusePoint.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                setMisusePoint.HorizontalAlignment = HorizontalAlignment.Left;
                setMisusePoint.HorizontalContentAlignment = HorizontalAlignment.Right;
                setMisusePoint.FontSize = 10;
                setMisusePoint.IsCheckable = true;

                MenuItem mitigationReferences = new MenuItem();
                mitigationReferences.Header = "Mitigation references";
                mitigationReferences.Tag = transitionTag;
                // The mitigation entry is only usable on a misuse point, and for other transitions
                // it stays disabled even if references exist.
                if (!newStateTransition.isMisusePoint)
                {
                    mitigationReferences.IsEnabled = false;
                }
                if (!refs.isEmpty)
                {
                    mitigationReferences.IsChecked = true;
                }
                // As with the misuse entry, the initial IsChecked is applied before these handlers
                // are attached, so loading the state does not fire them.
                mitigationReferences.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                mitigationReferences.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                mitigationReferences.HorizontalAlignment = HorizontalAlignment.Left;
                mitigationReferences.HorizontalContentAlignment = HorizontalAlignment.Right;
                mitigationReferences.FontSize = 10;
                mitigationReferences.IsCheckable = true;


                cm.Items.Add(setMisusePoint);
                cm.Items.Add(mitigationReferences);

                transtionItem.ContextMenu = cm;
                transitions.Items.Add(transtionItem);
            }

            // A fresh pending transition replaces the stored one so later edits do not change the
            // object just saved, and it keeps the machine and cluster binding for the next add.
            newStateTransition = new Transition();
            newStateTransition.machineName = source_agent.assignedMachine.machineName;
            newStateTransition.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            start_state_cb.Text = "";
            end_state_cb.Text = "";
            associated_event_cb.Text = "";
            // The policy statement list is reloaded before the editor controls are hidden.
            loadStateTransitionsPolicyStatementList();
            // Hides the whole editor panel, including event and state controls, so none of them
            // stays visible after the transition form closes.
            new_ent_name_tb.Visibility = Visibility.Hidden;
            new_ent_Name_l.Visibility = Visibility.Hidden;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Hidden;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;
            transitionPolicies_gb.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
            // Redraws the state machine graph for the source agent so it shows the added
            // transition.
            genStateMachineGraph(source_agent.agentName);
        }

        /// <summary>
        /// Saves edits to the pending transition. The old tree item is found by the transition's
        /// previous values and replaced by one built from the new values.
        /// </summary>
        private void update_new_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            String transitionName = new_ent_name_tb.Text;
            transitionName = transitionName.Trim();
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            String startState = start_state_cb.Text;
            String endState = end_state_cb.Text;
            String associatedEvent = associated_event_cb.Text;
            // These are the same empty-field checks as in the add handler, but there is no
            // duplicate-name check, so a rename onto an existing name is passed straight to the
            // store.
            if (transitionName.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "Transition name field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (startState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "start state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (endState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "end state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (associatedEvent.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "associated event field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // An update needs newStateTransition to hold the transition being edited, because its
            // current values are the only way to locate the old tree item. When it is null the
            // click does nothing.
            if (newStateTransition == null)
            {
                return;
            }

            String lookupT = newStateTransition.transitionName + "(" + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent + ")";
            // The old key is built before the fields are overwritten, e.g. editing "t1" into "t2"
            // still looks for "t1,m,s0,s1,e".
            String lookupTag = newStateTransition.transitionName + "," + newStateTransition.machineName + "," + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent;

            // Only the first item with a matching tag is removed, and the loop breaks right after
            // the removal so the enumeration does not continue over the changed collection.
            foreach (Object obj in transitions.Items)
            {
                TreeViewItem transtionItem = ((TreeViewItem)obj);
                // The cast assumes every item in the tree has a string Tag.
                String tag = ((String)transtionItem.Tag);
                if (tag.Equals(lookupTag))
                {
                    transitions.Items.Remove(transtionItem);
                    break;
                }
            }

            // The new values are copied in only after the old item is gone, so the item rebuilt
            // below reflects the edit.
            newStateTransition.transitionName = transitionName;
            newStateTransition.startState = startState;
            newStateTransition.endState = endState;
            newStateTransition.associatedEevent = associatedEvent;
            if (isCallableTransition_cb.IsChecked == true)
            {
                newStateTransition.isCallable = true;
            }
            else
            {
                newStateTransition.isCallable = false;
            }

            // The edited transition is written back to the store under the current cluster.
            MisUseAnObjectsDB.updateStateTransitionDB(newStateTransition, MainWindow.clusterName);

            // The new key and header use the same layouts as in the add handler, e.g.
            // "t2,m,s0,s1,e" and "t2(s0,s1,e)".
            String transitionTag = newStateTransition.transitionName + "," + newStateTransition.machineName + "," + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent;
            String transitionHeader = newStateTransition.transitionName + "(" + newStateTransition.startState + "," + newStateTransition.endState + "," + newStateTransition.associatedEevent + ")";
            if (!transitions.Items.Contains(transitionHeader))
            {
                TreeViewItem transtionItem = new TreeViewItem();
                transtionItem.Header = transitionHeader;
                transtionItem.Tag = transitionTag;
                transtionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                // The rebuilt item gets the same colouring and context menu rules as in the add
                // handler, with green for existing mitigation references taking precedence over
                // the misuse-point colour.
                if (newStateTransition.isMisusePoint)
                {
                    transtionItem.Background = Brushes.OrangeRed;
                }

                MitigationReferences refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(newStateTransition.transitionName, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                if (!refs.isEmpty)
                {
                    transtionItem.Background = Brushes.Green;
                }

                ContextMenu cm = new ContextMenu();
                cm.Height = 60;
                cm.Width = 150;

                MenuItem setMisusePoint = new MenuItem();
                setMisusePoint.Header = "misuse point";
                setMisusePoint.Tag = transitionTag;

                if (newStateTransition.isMisusePoint)
                {
                    setMisusePoint.IsChecked = true;
                }
                setMisusePoint.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                setMisusePoint.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                setMisusePoint.HorizontalAlignment = HorizontalAlignment.Left;
                setMisusePoint.HorizontalContentAlignment = HorizontalAlignment.Right;
                setMisusePoint.FontSize = 10;
                setMisusePoint.IsCheckable = true;

                MenuItem mitigationReferences = new MenuItem();
                mitigationReferences.Header = "Mitigation references";
                mitigationReferences.Tag = transitionTag;
                if (!newStateTransition.isMisusePoint)
                {
                    mitigationReferences.IsEnabled = false;
                }
                if (!refs.isEmpty)
                {
                    mitigationReferences.IsChecked = true;
                }
                mitigationReferences.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                mitigationReferences.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                mitigationReferences.HorizontalAlignment = HorizontalAlignment.Left;
                mitigationReferences.HorizontalContentAlignment = HorizontalAlignment.Right;
                mitigationReferences.FontSize = 10;
                mitigationReferences.IsCheckable = true;


                cm.Items.Add(setMisusePoint);
                cm.Items.Add(mitigationReferences);

                transtionItem.ContextMenu = cm;
                transitions.Items.Add(transtionItem);
            }

            // A fresh pending transition is bound to the machine and cluster, so a second update
            // click without a new selection has no old values to match.
            newStateTransition = new Transition();
            newStateTransition.machineName = source_agent.assignedMachine.machineName;
            newStateTransition.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            start_state_cb.Text = "";
            end_state_cb.Text = "";
            associated_event_cb.Text = "";
            loadStateTransitionsPolicyStatementList();
            new_ent_name_tb.Visibility = Visibility.Hidden;
            new_ent_Name_l.Visibility = Visibility.Hidden;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Hidden;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;
            transitionPolicies_gb.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
            // Redraws the graph so it shows the edited transition.
            genStateMachineGraph(source_agent.agentName);
        }

        /// <summary>
        /// Returns true when a transition with this exact (case-sensitive) name already exists on
        /// the source agent's machine. Start state, end state and event are ignored.
        /// </summary>
        private bool existingStateTransition(String transitionName)
        {
            bool ret = false;
            // The list is loaded on the first call and then cached. The delete handler reloads it
            // and the add handler clears it, so updates made after the first load are not
            // reflected here.
            if (allExistingStateTransitions == null)
            {
                allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(source_agent.assignedMachine.machineName, MainWindow.clusterName);
            }
            // This is a linear scan that stops at the first match, and an empty list returns
            // false.
            foreach (Transition transition in allExistingStateTransitions)
            {
                if (transition.machineName.Equals(source_agent.assignedMachine.machineName) && transition.transitionName.Equals(transitionName))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Deletes the transition described by the editor fields after a Yes/No confirmation. It
        /// removes it from the store, from the machine model and from the transitions tree.
        /// </summary>
        private void delete_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            String transitionName = new_ent_name_tb.Text;
            transitionName = transitionName.Trim();
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            String startState = start_state_cb.Text;
            String endState = end_state_cb.Text;
            String associatedEvent = associated_event_cb.Text;
            // These are the same empty-field checks as in the add handler, since all four values
            // are needed to identify the transition.
            if (transitionName.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "Transition name field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (startState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "start state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (endState.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "end state field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (associatedEvent.Count() == 0)
            {
                MessageBoxResult rslt =
              MessageBox.Show(this, "associated event field is empty", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (newStateTransition == null)
            {
                newStateTransition = new PMisuseAn.behaviour.model.Transition();
                newStateTransition.machineName = source_agent.assignedMachine.machineName;
                newStateTransition.clusterName = MainWindow.clusterName;
            }
            // The pending transition takes the field values before the confirmation, so answering
            // No leaves newStateTransition holding these values.
            newStateTransition.transitionName = transitionName;
            newStateTransition.startState = startState;
            newStateTransition.endState = endState;
            newStateTransition.associatedEevent = associatedEvent;


            MessageBoxResult rslt1 =
              MessageBox.Show(this, transitionName + " transition will be deleted permanently!", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            // Only No cancels, and any other result goes on to delete.
            if (rslt1 == MessageBoxResult.No)
            {
                return;
            }
            // The store deletion is driven by the pending transition's fields. The in-memory
            // machine then drops the transition by name only.
            MisUseAnObjectsDB.deleteStateTransitionDBTransStateEvent(newStateTransition, MainWindow.clusterName);
            if (source_agent.assignedMachine != null)
            {
                source_agent.assignedMachine.removeStateTransition(newStateTransition.transitionName);
            }

            // Unlike the add handler, this reloads the cache at once instead of clearing it, so
            // the deleted name is free for the next duplicate check.
            allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(source_agent.assignedMachine.machineName, MainWindow.clusterName);

            newStateTransition = new Transition();
            newStateTransition.machineName = source_agent.assignedMachine.machineName;
            newStateTransition.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            // The name box and the three combo boxes are made editable again so the next entry
            // starts unlocked.
            new_ent_name_tb.IsReadOnly = false;


            start_state_cb.Text = "";
            start_state_cb.IsEnabled = true;
            end_state_cb.Text = "";
            end_state_cb.IsEnabled = true;
            associated_event_cb.Text = "";
            associated_event_cb.IsEnabled = true;
            // The policy statement list is reloaded before the editor controls are hidden, as in
            // the other handlers.
            loadStateTransitionsPolicyStatementList();
            new_ent_name_tb.Visibility = Visibility.Hidden;
            new_ent_Name_l.Visibility = Visibility.Hidden;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Hidden;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;
            transitionPolicies_gb.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
            // This finds the tree item whose stored key matches the deleted transition and removes
            // it, breaking right after the removal so the enumeration does not continue over the
            // changed collection.
            foreach (Object obj in transitions.Items)
            {
                TreeViewItem item = ((TreeViewItem)obj);
                String tag = (String)item.Tag;

                // The "new" entry has no comma-joined key, so splitting it would yield one field
                // and tagdata[1] would throw. It is skipped.
                if (tag.Equals("new"))
                {
                    continue;
                }

                // Fields are read by position from the key, e.g. "t1,m,s0,s1,e" gives name t1,
                // machine m, start s0, end s1 and event e.
                String[] tagdata = tag.Split(',');
                String tName = tagdata[0];
                String machName = tagdata[1];
                String ss = tagdata[2];
                String es = tagdata[3];
                String ae = tagdata[4];

                // All five parts must match the editor's input and the agent's machine. The name
                // is compared in its trimmed form and the combo texts as typed.
                if (tName.Equals(transitionName) && machName.Equals(source_agent.assignedMachine.machineName) && ss.Equals(startState) && es.Equals(endState) && ae.Equals(associatedEvent))
                {
                    transitions.Items.Remove(item);
                    break;
                }
            }
            // Redraws the graph so the deleted transition no longer appears.
            genStateMachineGraph(source_agent.agentName);
        }
        /// <summary>
        /// Rebuilds the attribute list box from every attribute stored for the current cluster.
        /// Each row shows a number, a link button that opens the attribute, and a context menu to
        /// delete it.
        /// </summary>
        public void loadDomainAttributes()
        {
            List<Attribute> atts = MisUseAnObjectsDB.loadAllAttributes(MainWindow.clusterName);
            // Clearing first lets repeated calls replace the list rather than append duplicates.
            attributes_lb.Items.Clear();
            // Rows are numbered from 1 in load order, so the third attribute shows 3.
            int k = 1;
            foreach (Attribute att in atts)
            {
                ListBoxItem item = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                ContentPresenter content_number = new ContentPresenter();
                content_number.Content = k;
                k++;
                ContentPresenter content_name = new ContentPresenter();
                Button open_att_b = new Button();
                // The button carries the attribute itself, so open_att_b_Click can get it from the
                // sender's Tag.
                open_att_b.Tag = att;
                // FindResource throws if no resource named "LinkButton" is reachable from this
                // window.
                open_att_b.Style = (Style)this.FindResource("LinkButton");
                open_att_b.Height = 15;
                open_att_b.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                open_att_b.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                open_att_b.Content = att.name;
                open_att_b.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_att_b_Click));
                content_name.Content = open_att_b;
                // The count is taken before this row is added, so rows 1, 3, 5 (counts 0, 2, 4)
                // get the AliceBlue background and the even-numbered rows keep the default.
                if (attributes_lb.Items.Count % 2 == 0)
                {
                    item.Background = Brushes.AliceBlue;
                }
                content_number.Width = 15;
                // The name column fills the list box width minus 40, leaving room for the 15-wide
                // number column.
                content_name.Width = this.attributes_lb.Width - 40;
                sp.Children.Add(content_number);
                sp.Children.Add(content_name);
                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 205;

                // The delete entry carries the attribute in its Tag, so del_att_Click knows which
                // attribute to remove.
                MenuItem deleteAttribute = new MenuItem();
                deleteAttribute.Header = "Delete                     ";
                deleteAttribute.Tag = att;
                deleteAttribute.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_att_Click));
                deleteAttribute.HorizontalAlignment = HorizontalAlignment.Left;
                deleteAttribute.HorizontalContentAlignment = HorizontalAlignment.Right;
                deleteAttribute.FontSize = 12;
                deleteAttribute.Foreground = Brushes.DarkGreen;
                System.Windows.Media.Imaging.BitmapImage dummyBimage = new System.Windows.Media.Imaging.BitmapImage();
                dummyBimage.BeginInit();
                System.Uri d_imageUrl = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                dummyBimage.UriSource = d_imageUrl;
                dummyBimage.EndInit();
                cm.Items.Add(deleteAttribute);
                item.ContextMenu = cm;

                item.Content = sp;
                // The row itself also keeps the attribute, so code that reads the selected item
                // can get it without parsing the displayed content.
                item.Tag = att;
                attributes_lb.Items.Add(item);
            }
        }


    }
}
