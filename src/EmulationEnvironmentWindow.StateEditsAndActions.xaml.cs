/*
 * Handles the edit buttons of a state-machine editor tab. It defines, updates and deletes states
 * of the source agent's assigned machine, and it applies, updates and deletes actions attached to
 * the state named by stateName_. Each handler reads the shared name and description text boxes and
 * validates the trimmed name. It then writes the change through MisUseAnObjectsDB with
 * MainWindow.clusterName, resets the shared newState or newAction draft and hides the whole
 * editing panel. The isStateUpdate and isStateActionUpdate flags decide whether a duplicate-name
 * check runs. Applied actions get a context menu whose two items either toggle a misuse point or
 * open the mitigation reference editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Action = PMisuseAn.behaviour.model.Action;

namespace PMisuseAn
{
    /// <summary>
    /// This controlling tab for managing social computation environment for emulating agent exchange.
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window
    {
        /// <summary>
        /// Update (redefine) the state for a given machine
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void update_state_b_Click(object sender, RoutedEventArgs e)
        {
            // newState is the shared draft that other handlers create, so with no draft the click
            // is ignored without any message.
            if (newState == null)
            {
                return;
            }

            String newStateName = new_ent_name_tb.Text;     // Kindly remove redundant spaces from text input
            // Trim removes surrounding whitespace, line breaks included, so "  Idle\r\n" becomes
            // "Idle" before it is checked and stored.
            newStateName = newStateName.Trim();
            newStateName = newStateName.TrimEnd('\n');
            newStateName = newStateName.TrimEnd('\r');
            
            MessageBoxResult msgBx;
            // Count() here is the LINQ character count, so this rejects a name that was empty or
            // only whitespace before trimming.
            if (newStateName.Count() == 0)
            {
                msgBx = MessageBox.Show(this, "NULL state name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            // When isStateUpdate is set the duplicate check is skipped, so a state being edited
            // can be saved under its own existing name. For a new definition the name must not
            // match any loaded state.
            if (!isStateUpdate)    // check whether the state has already been defined
            {
                if (existingState(newStateName))
                {
                    msgBx = MessageBox.Show(this, newStateName + " state already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            
            // The draft is filled from the form just before persisting, and its clusterName is the
            // one set when the draft was last reset.
            newState.name = newStateName;
            newState.machineName = source_agent.assignedMachine.machineName;
            String newDescription = new_ent_desc_tb.Text;
            newState.description = newDescription;

            // IsChecked is a nullable bool, so the indeterminate (null) state counts as not
            // callable, the same as unchecked.
            if (isCallableState_cb.IsChecked == true)
            {
                newState.isCallable = true;
            }
            else
            {
                newState.isCallable = false;
            }
            
             
            MisUseAnObjectsDB.updateStateDB(newState, MainWindow.clusterName);     // persist the state update

            // Both lists are reloaded after the write so the tree views show what was just stored.
            loadStates();  
            loadTransitions();
            // A fresh draft carrying the current machine and cluster replaces the saved one, so
            // the next definition doesn't overwrite the state just stored.
            newState = new State();
            newState.machineName = source_agent.assignedMachine.machineName;
            newState.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            new_ent_desc_tb.Text = "";

            // Every editing control for states, actions, events and transitions is hidden,
            // returning the panel to an idle layout with nothing editable visible.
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
            // The graph is regenerated last, after the reloads, so it follows the persisted
            // change.
            genStateMachineGraph(source_agent.agentName);
        }

        /// <summary>
        /// Delete state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_state_b_Click(object sender, RoutedEventArgs e)
        {
            // The state to delete is taken from the shared name text box, trimmed the same way as
            // on update.
            String newStateName = new_ent_name_tb.Text;     // Kindly remove redundant spaces from text input
            newStateName = newStateName.Trim();
            newStateName = newStateName.TrimEnd('\n');
            newStateName = newStateName.TrimEnd('\r');

            MessageBoxResult msgBx;
            // An empty name skips the whole delete, but the graph is still regenerated at the end.
            if (newStateName.Count() > 0)
            {
                msgBx = MessageBox.Show(this, "confirm delete of " + newStateName + " state", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                // Answering No leaves the database, the machine record and the tree untouched.
                if (msgBx == MessageBoxResult.No)
                {
                    return;
                }
                // The database row is deleted first, then the in-memory machine record, so both
                // copies of the machine lose the state.
                MisUseAnObjectsDB.deleteStateDB(source_agent.assignedMachine.machineName, newStateName, MainWindow.clusterName);    // delete from database

                if (source_agent.assignedMachine != null)
                {
                    source_agent.assignedMachine.removeState(newStateName);                               // delete from this record
                }

                // allExistingStates is reloaded so existingState no longer finds the deleted name,
                // and the same name can be defined again.
                allExistingStates = MisUseAnObjectsDB.loadAllStates(source_agent.assignedMachine.machineName, MainWindow.clusterName);    // reload all states

                // The draft is reset the same way as after an update, carrying the current machine
                // and cluster.
                newState = new State();
                newState.machineName = source_agent.assignedMachine.machineName;
                newState.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";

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

                // Only the first item whose Tag equals the name is removed. The break ends the
                // loop right after Remove, because continuing to enumerate an ItemCollection that
                // has just changed would throw.
                foreach (TreeViewItem item in states.Items)        // remove this state from the tree view items 
                {
                    if (item.Tag.Equals(newStateName))
                    {
                        states.Items.Remove(item);
                        break;
                    }
                }
                // Transitions are reloaded after the tree change so their list is rebuilt against
                // the remaining states.
                loadTransitions();
            }
            genStateMachineGraph(source_agent.agentName);
        }

        /// <summary>
        /// Check if state already exists
        /// </summary>
        /// <param name="stateName"></param>
        /// <returns></returns>
        private bool existingState(String stateName)
        {
            // Starts false and becomes true on the first exact match.
            bool isExisting = false;

            // The cached list is loaded from the database only on first use. Later calls reuse it
            // until something reassigns it, as the delete handler does.
            if (allExistingStates == null)
            {
                allExistingStates = MisUseAnObjectsDB.loadAllStates(source_agent.assignedMachine.machineName, MainWindow.clusterName);
            }

            foreach (State s in allExistingStates)
            {
                // String.Equals is ordinal and case-sensitive, so with a stored "Idle" the name
                // "idle" is not a duplicate.
                if (s.name.Equals(stateName))
                {
                    isExisting = true;
                    break;
                }
            }
            return isExisting;
        }

        /// <summary>
        /// Delete state action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void state_action_delete_b_Click(object sender, RoutedEventArgs e)
        {
            // The action name comes from the same shared text box used for states, and stateName_
            // supplies the state it belongs to.
            String newStateActionName = new_ent_name_tb.Text;     // Kindly remove redundant spaces from text input
            newStateActionName = newStateActionName.Trim();
            newStateActionName = newStateActionName.TrimEnd('\n');
            newStateActionName = newStateActionName.TrimEnd('\r');

            MessageBoxResult msgBx;
            // Nothing happens for an empty name, not even a message.
            if (newStateActionName.Count() > 0)
            {
                msgBx = MessageBox.Show(this, "confirm delete of " + newStateActionName + " action", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (msgBx == MessageBoxResult.No)
                {
                    return;
                }
                
                // The stored action is identified by machine, state, action name and cluster.
                MisUseAnObjectsDB.deleteStateActionDB(source_agent.assignedMachine.machineName, stateName_, newStateActionName, MainWindow.clusterName);    // delete from database

                // The in-memory draft state loses the action only when a draft exists.
                if (newState != null)
                {
                    newState.removeAction(newStateActionName);                               // delete from this record
                }

                // allExistingStateActions is refreshed for the same state so later duplicate
                // checks see the removal.
                allExistingStateActions = MisUseAnObjectsDB.loadAllStateActions(source_agent.assignedMachine.machineName, stateName_, MainWindow.clusterName);    // reload all actions

                // A new action draft is prepared for the current machine and cluster.
                newAction = new Action();
                newAction.machineName = source_agent.assignedMachine.machineName;
                newAction.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";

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

                // Tree items carry "action,state" tags. For the tag "open,Idle" the split gives
                // action "open" and state "Idle", and only the action part is compared with the
                // typed name.
                foreach (TreeViewItem item in stateActionSelected_tv.Items)        // remove this state action from the tree view items 
                {
                    String itemAction = (String)item.Tag;
                    String[] tokens = itemAction.Split(',');

                    String action = tokens[0];
                    String state = tokens[1];
                    
                    if (action.Equals(newStateActionName))
                    {
                        // Removal is followed by break, since the items collection can't be
                        // enumerated further once it has changed.
                        stateActionSelected_tv.Items.Remove(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update a state action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void state_action_update_b_Click(object sender, RoutedEventArgs e)
        {
            // Update repeats the apply handler's validation, but it writes with
            // updateStateActionDB and builds a tree item without colour or context menu.
            String newStateActionName = new_ent_name_tb.Text;     // Kindly remove redundant spaces from text input
            newStateActionName = newStateActionName.Trim();
            newStateActionName = newStateActionName.TrimEnd('\n');
            newStateActionName = newStateActionName.TrimEnd('\r');

            MessageBoxResult msgBx;
            if (newStateActionName.Count() == 0)
            {
                msgBx = MessageBox.Show(this, "State action name required", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // isStateActionUpdate bypasses the duplicate check so an existing action can be saved
            // under its own name. Otherwise a name already present in stateName_ is refused.
            if (!isStateActionUpdate)    // check whether the action already exists in the state
            {
                if (existingStateAction(stateName_, newStateActionName))
                {
                    msgBx = MessageBox.Show(this, newStateActionName + " action already exist in associating state.", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            // A null draft is replaced by a new one with the cluster set, and the machine and
            // state are filled just below.
            if (newAction == null)
            {
                newAction = new Action();
                newAction.clusterName = MainWindow.clusterName;
            }

            newAction.name = newStateActionName;
            newAction.stateName = stateName_;
            newAction.machineName = source_agent.assignedMachine.machineName;
            String newDescription = new_ent_desc_tb.Text;
            newAction.description = newDescription;


            // Persisting happens before the tree is touched, so a tree item is added only after
            // the write call returns.
            MisUseAnObjectsDB.updateStateActionDB(newAction, MainWindow.clusterName);     // persist the state action update

            // The item's tag uses the same "action,state" form that the delete and context-menu
            // handlers split on the comma.
            TreeViewItem actionItem = new TreeViewItem();
            actionItem.Header = newAction.name;
            actionItem.Tag = newAction.name + "," + stateName_;
            actionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));

            // The loop scans all items without breaking, and any item with an identical tag marks
            // the action as already shown.
            bool exist = false;
            foreach (TreeViewItem item in stateActionSelected_tv.Items)
            {
                String itemAction = (String)item.Tag;
                if (itemAction.Equals((String)actionItem.Tag))
                {
                    exist = true;
                }
            }
            // Only a new tag is appended, and the tree is expanded so the added action is visible.
            if (!exist)
            {
                stateActionSelected_tv.Items.Add(actionItem);
                stateActionSelected_tv.IsExpanded = true;
            }

          

            // After saving, the draft and both text boxes are cleared and the editing panel is
            // hidden, as in the state handlers.
            newAction = new Action();
            newAction.machineName = source_agent.assignedMachine.machineName;
            newAction.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            new_ent_desc_tb.Text = "";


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
        }

        /// <summary>
        /// Apply new state action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void state_action_apply_b_Click(object sender, RoutedEventArgs e)
        {
            // Apply creates a new action for stateName_, with the same validation as the update
            // handler.
            String newStateActionName = new_ent_name_tb.Text;     // Kindly remove redundant spaces from text input
            newStateActionName = newStateActionName.Trim();
            newStateActionName = newStateActionName.TrimEnd('\n');
            newStateActionName = newStateActionName.TrimEnd('\r');

            MessageBoxResult msgBx;
            if (newStateActionName.Count() == 0)
            {
                msgBx = MessageBox.Show(this, "State action name required", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (!isStateActionUpdate)    // check whether the action already exists in the state
            {
                if (existingStateAction(stateName_, newStateActionName))
                {
                    msgBx = MessageBox.Show(this, newStateActionName + " action already exist in associating state.", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            if (newAction == null)
            {
                newAction = new Action();
                newAction.clusterName = MainWindow.clusterName;
            }

            newAction.name = newStateActionName;
            newAction.stateName = stateName_;
            newAction.machineName = source_agent.assignedMachine.machineName;
            String newDescription = new_ent_desc_tb.Text;
            newAction.description = newDescription;
  

            // addStateActionDB stores the draft as a new entry rather than updating an existing
            // one.
            MisUseAnObjectsDB.addStateActionDB(newAction, MainWindow.clusterName);     // persist the new state action

            TreeViewItem actionItem = new TreeViewItem();
            actionItem.Header = newAction.name;
            actionItem.Tag = newAction.name + "," + stateName_;
            actionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
            // The background encodes status: OrangeRed for a misuse point and Green when
            // mitigation references exist. The green check runs second, so an action that is both
            // shows green.
            if (newAction.isMisusePoint)
            {
                actionItem.Background = Brushes.OrangeRed;
            }

            // References are loaded from storage for this action, state, machine and cluster, and
            // isEmpty decides both the colour and the menu check mark.
            MitigationReferences mr = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(newAction.name, stateName_, source_agent.assignedMachine.machineName, MainWindow.clusterName);
            if (!mr.isEmpty)
            {
                actionItem.Background = Brushes.Green;
            }

            // The context menu has a fixed size of 60 by 150 for its two items.
            ContextMenu actionCtx = new ContextMenu();
            actionCtx.Height = 60;
            actionCtx.Width = 150;
            MenuItem miuseCtxItem = new MenuItem();
            miuseCtxItem.Header = "misuse point";
            miuseCtxItem.Tag = newAction.name + "," + stateName_;

            // IsChecked is set before the Checked and Unchecked handlers are attached, so building
            // the menu doesn't trigger a database write.
            if (newAction.isMisusePoint)
            {
                miuseCtxItem.IsChecked = true;
            }
            // Both events go to one handler, which reads IsChecked after the toggle to choose
            // between adding and removing.
            miuseCtxItem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
            miuseCtxItem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
            miuseCtxItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            miuseCtxItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            miuseCtxItem.FontSize = 10;
            miuseCtxItem.IsCheckable = true;

            MenuItem mitigationCtxItem = new MenuItem();
            mitigationCtxItem.Header = "Mitigation references";
            mitigationCtxItem.Tag = newAction.name + "," + stateName_;

            // Mitigation references can be opened only for an action marked as a misuse point.
            if (!newAction.isMisusePoint)
            {
                mitigationCtxItem.IsEnabled = false;
            }

            // The check mark shows that references already exist, and toggling it in either
            // direction opens the editor through the shared handler.
            if (!mr.isEmpty)
            {
                mitigationCtxItem.IsChecked = true;
            }

            mitigationCtxItem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
            mitigationCtxItem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
            mitigationCtxItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            mitigationCtxItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            mitigationCtxItem.FontSize = 10;
            mitigationCtxItem.IsCheckable = true;

            // The menu lists the misuse point item first and mitigation references second.
            actionCtx.Items.Add(miuseCtxItem);
            actionCtx.Items.Add(mitigationCtxItem);
            actionItem.ContextMenu = actionCtx;

            // As in update, a tree item is added only when no existing item carries the same tag.
            bool exist = false;
            foreach (TreeViewItem item in stateActionSelected_tv.Items)
            {
                String itemAction = (String)item.Tag;
                if (itemAction.Equals((String)actionItem.Tag))
                {
                    exist = true;
                }
            }
            if (!exist)
            {
                stateActionSelected_tv.Items.Add(actionItem);
                stateActionSelected_tv.IsExpanded = true;
            }

            // The draft and form are reset and the panel hidden, ready for the next action.
            newAction = new Action();
            newAction.machineName = source_agent.assignedMachine.machineName;
            newAction.clusterName = MainWindow.clusterName;
            new_ent_name_tb.Text = "";
            new_ent_desc_tb.Text = "";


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

        }

        /// <summary>
        /// Handles both Checked and Unchecked of an action's "misuse point" item. The tag is
        /// "action,state"; IsChecked after the toggle decides between setting and clearing it.
        /// </summary>
        private void misuse_point_state_action_clicked(object sender, RoutedEventArgs e)
        {
            // The sender is the menu item itself, whose Tag was set when the action's context menu
            // was built.
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');

            string action = tagsa[0];
            string state = tagsa[1];
            // Both tag parts are needed to address the stored action under the current machine and
            // cluster.
            if (state != null && action != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateActionMisusePointDB(action, state, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                else
                    MisUseAnObjectsDB.removeStateActionMisusePointDB(action, state, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // Reloading states and regenerating the graph bring the display in line with the
                // changed flag.
                loadStates();
                genStateMachineGraph(source_agent.agentName);
            }
        }

        /// <summary>
        /// Opens the reference editor for one action of one state, tag "action,state". The dialog
        /// edits the loaded references in place; after it closes they are written back whole.
        /// </summary>
        private void mitigation_references_state_action_clicked(object sender, RoutedEventArgs e)
        {
            // This uses the same tag format and comma split as the misuse point handler.
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            string action = tagsa[0];
            string state = tagsa[1];
            if (state != null && action != null)
            {
                // refs is the object handed to the dialog, and the same object is written back
                // afterwards.
                MitigationReferences refs = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action, state, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // The dialog's context label is the state with the action in brackets, so state
                // "Idle" and action "open" give "Idle(open)".
                String context = state + "(" + action + ")";
                // ShowDialog blocks until the editor closes, and the owner is this window's Parent
                // cast to Window.
                new MitigationReferenceWindow(refs, source_agent.assignedMachine.machineName, context) { Owner = (Window)Parent }.ShowDialog();
                // The write happens whatever the dialog returned, storing refs as it stands after
                // editing.
                MisUseAnObjectsDB.addStateActionMitigationReferencesDB(action, state, refs, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // States and transitions are reloaded and the graph regenerated so the display
                // follows the stored references.
                loadStates();
                loadTransitions();
                genStateMachineGraph(source_agent.agentName);
            }
        }
    }
}
