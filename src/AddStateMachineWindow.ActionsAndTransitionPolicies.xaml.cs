/*
 * Event handlers of the state machine window for a state's actions and for the policies attached
 * to a transition. The apply, update and delete buttons read the action name from new_ent_name_tb
 * and then add, replace or remove that action in machine_. Each then saves the whole machine to
 * the cluster database, mirrors the change in the stateActionSelected_tv tree (items tagged
 * "action,state"), resets newAction and hides the editor controls. Three list builders fill
 * transition_policies_lb with one disabled checkbox per policy and put DO[NILL] first, held in
 * donillcb. transition_policy_Checked keeps newStateTransition.policyIDs in step with those boxes,
 * and the two existingStateTransition overloads share the cached allExistingStateTransitions list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddStateMachineWindow.xaml
    /// </summary>
    public partial class AddStateMachineWindow : Window
    {
        /// <summary>
        /// Deletes the action named in the name box from the current state once the user confirms.
        /// An empty name, or one that is only whitespace, does nothing and shows no message.
        /// </summary>
        private void state_action_delete_b_Click(object sender, RoutedEventArgs e)
        {
            // Trim already drops leading and trailing whitespace, including CR and LF, so the two
            // TrimEnd calls after it only matter if Trim were removed.
            string actionName = new_ent_name_tb.Text; ;
            actionName = actionName.Trim();
            actionName = actionName.TrimEnd('\n');
            actionName = actionName.TrimEnd('\r');
            // The deletion runs only for a non-empty name; a blank box skips everything below,
            // including the confirmation dialog.
            if (actionName.Count() > 0)
            {
                // Answering No leaves the model, the database and the tree untouched.
                MessageBoxResult mboxres = MessageBox.Show(this, "confirm delete of " + actionName + " action", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (mboxres == MessageBoxResult.No)
                {
                    return;
                }
                // newState is only touched when it exists, while machine_ is always updated; both
                // are changed so that neither still holds the action if it is written back later.
                if (newState != null)
                { newState.removeAction(actionName); }
                // The action is removed by state name and action name together, so an action with
                // the same name in another state stays.
                machine_.removeStateAction(stateName_, actionName);
                // addStateMachineDB is given the whole machine rather than the one action, so the
                // removal reaches the database only through this save. It must therefore come
                // after removeStateAction.
                MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);
                // The cached action list for this state is reloaded after the save, so duplicate
                // checks made later see that the action is gone.
                allExistingStateActions = MisUseAnObjectsDB.loadAllStateActions(machineName_, stateName_, MainWindow.clusterName);
                // A fresh Action with only machine and cluster set replaces the old one, so the
                // next apply or update does not carry over the deleted action's fields.
                newAction = new PMisuseAn.behaviour.model.Action();
                newAction.machineName = machineName_;
                newAction.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";

                // Hides the whole editing area, including the action, event, state and transition
                // controls; another selection has to show them again.
                new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;
                new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;
                new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;
                new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;
                desc_l.Visibility = System.Windows.Visibility.Hidden;
                update_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                update_state_b.Visibility = System.Windows.Visibility.Hidden;
                define_state_b.Visibility = System.Windows.Visibility.Hidden;
                operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                start_state_l.Visibility = System.Windows.Visibility.Hidden;
                start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                end_state_l.Visibility = System.Windows.Visibility.Hidden;
                end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                isCallableState_cb.Visibility = Visibility.Hidden;
                isCallableTransition_cb.Visibility = Visibility.Hidden;

                // Removes the first tree item whose tag starts with the deleted action's name. The
                // state part of the tag is split out but not compared.
                foreach (TreeViewItem tvi in stateActionSelected_tv.Items)
                {
                   string tag = (string)tvi.Tag;              
                    // Tags are built as name + "," + state, so index 0 is the action name and
                    // index 1 the state, as long as the action name holds no comma.
                    string[] splitted = tag.Split(',');
                    string stateActionName = splitted[0];
                    string actionInStateName = splitted[1];
                    if (stateActionName.Equals(actionName))
                    {
                        // The loop breaks straight after Remove, so it never goes on enumerating
                        // the collection it has just changed.
                        stateActionSelected_tv.Items.Remove(tvi);
                        break;
                    }
                }


            }
        }

        /// <summary>
        /// Writes the edited name and description of an action back into machine_ with
        /// updateStateAction, saves the machine and makes sure the tree lists the action.
        /// </summary>
        private void state_action_update_b_Click(object sender, RoutedEventArgs e)
        {
            string actionName = new_ent_name_tb.Text;
            actionName = actionName.Trim();
            actionName = actionName.TrimEnd('\n');
            actionName = actionName.TrimEnd('\r');
            // An empty name shows an error and changes nothing.
            if (actionName.Count() == 0)
            {
                MessageBoxResult mboxres = MessageBox.Show(this, "State action name required", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);              
            }
            else
            {
                // The duplicate-name check is skipped when isStateActionUpdate is set, because the
                // action being edited already exists in this state and would otherwise be reported
                // as a conflict with itself.
                if (!isStateActionUpdate)
                {
                    if (existingStateAction(stateName_, actionName))
                    {
                        MessageBoxResult mboxres = MessageBox.Show(this, actionName + " action already exist in associating state.", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                // newAction is created here if it is null; otherwise the object set up earlier is
                // reused, so fields already on it, apart from those assigned below, are kept.
                if (newAction == null)
                {
                    newAction = new behaviour.model.Action();
                    newAction.clusterName = MainWindow.clusterName;
                }
                newAction.name = actionName;
                newAction.stateName = stateName_;
                newAction.machineName = machineName_;
                string desc = new_ent_desc_tb.Text;
                newAction.description = desc;


                // The model is updated before the database save, because addStateMachineDB writes
                // out the machine as it stands.
                machine_.updateStateAction(newAction);

                MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                // This item gets only a header, a tag and the selection handler; the misuse-point
                // menu and the colouring are built only by the apply handler.
                TreeViewItem newStateActionItem = new TreeViewItem();
                newStateActionItem.Header = newAction.name;
                newStateActionItem.Tag = newAction.name + "," + stateName_;
                newStateActionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                // When a matching item already exists, the new item is not added.
                bool itemExists = false;
                foreach (TreeViewItem tvi in stateActionSelected_tv.Items)
                {
                    string tag = (string)tvi.Tag;
                    if (tag.Equals((string)newStateActionItem.Tag))
                    {
                        itemExists = true;
                    }
                }

                // If an item with the same "name,state" tag is already listed, the tree is left as
                // it is; a renamed action has a new tag and is added as a new item.
                if (!itemExists)
                {
                    stateActionSelected_tv.Items.Add(newStateActionItem);
                    stateActionSelected_tv.IsExpanded = true;
                }

                // The editor is reset the same way as after a delete: a fresh newAction, cleared
                // text boxes and hidden controls.
                newAction = new PMisuseAn.behaviour.model.Action();
                newAction.machineName = machineName_;
                newAction.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";
                new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;
                new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;
                new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;
                new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;
                desc_l.Visibility = System.Windows.Visibility.Hidden;
                update_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                define_state_b.Visibility = System.Windows.Visibility.Hidden;
                delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                update_state_b.Visibility = System.Windows.Visibility.Hidden;
                operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                start_state_l.Visibility = System.Windows.Visibility.Hidden;
                start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                end_state_l.Visibility = System.Windows.Visibility.Hidden;
                end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                isCallableState_cb.Visibility = Visibility.Hidden;
                isCallableTransition_cb.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Adds a new action to the current state with addStateAction, saves the machine and puts a
        /// tree item with a context menu into stateActionSelected_tv. It follows the same name
        /// checks as the update button.
        /// </summary>
        private void state_action_apply_b_Click(object sender, RoutedEventArgs e)
        {
            string actionName = new_ent_name_tb.Text;
            actionName = actionName.Trim();
            actionName = actionName.TrimEnd('\n');
            actionName = actionName.TrimEnd('\r');
            if (actionName.Count() == 0)
            {
                MessageBoxResult mboxres = MessageBox.Show(this, "State action name required", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                if (!isStateActionUpdate)
                {
                    if (existingStateAction(stateName_, actionName))
                    {
                        MessageBoxResult mboxres = MessageBox.Show(this, actionName + " action already exist in associating state.", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                if (newAction == null)
                {
                    newAction = new behaviour.model.Action();
                    newAction.clusterName = MainWindow.clusterName;
                }
                newAction.name = actionName;
                newAction.stateName = stateName_;
                newAction.machineName = machineName_;
                string desc = new_ent_desc_tb.Text;
                newAction.description = desc;
               

                // The new action goes into the model before the save, because addStateMachineDB
                // writes the whole machine.
                machine_.addStateAction(newAction);

                MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                TreeViewItem newStateActionItem = new TreeViewItem();
                newStateActionItem.Header = newAction.name;
                newStateActionItem.Tag = newAction.name + "," + stateName_;
                newStateActionItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                // The item background is set in order: OrangeRed for a misuse point, then Green if
                // mitigation references exist. A misuse point that has references therefore shows
                // green.
                if (newAction.isMisusePoint)
                {
                    newStateActionItem.Background = System.Windows.Media.Brushes.OrangeRed;
                }
                // Mitigation references are read from the database by action, state, machine and
                // cluster, so they can only be found if they were saved under this same name.
                PMisuseAn.behaviour.model.MitigationReferences mitigationReferences = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(newAction.name, stateName_, machineName_,MainWindow.clusterName);
                if (!mitigationReferences.isEmpty)
                {
                    newStateActionItem.Background = System.Windows.Media.Brushes.Green;
                }
                // The menu has a fixed 60 by 150 size and holds the two items below, each tagged
                // "action,state" like the tree item.
                ContextMenu contextMenu = new ContextMenu();
                contextMenu.Height = 60;
                contextMenu.Width = 150;

                MenuItem misusePointCM = new MenuItem();
                misusePointCM.Header = "misuse point";
                misusePointCM.Tag = newAction.name + "," + stateName_;
                // IsChecked is set before the handlers are attached, so this starting value does
                // not run misuse_point_state_action_clicked.
                if (newAction.isMisusePoint)
                {
                    misusePointCM.IsChecked = true;
                }
                // Checked and Unchecked go to the same handler, which has to work out the new
                // state from the menu item itself.
                misusePointCM.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                misusePointCM.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                misusePointCM.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                misusePointCM.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                misusePointCM.FontSize = 10;
                misusePointCM.IsCheckable = true;
                 
                MenuItem mitigationRefenrenceCM = new MenuItem();
                mitigationRefenrenceCM.Header = "Mitigation references";
                mitigationRefenrenceCM.Tag = newAction.name + "," + stateName_;
                // The mitigation references entry stays disabled unless the action is a misuse
                // point. Its checked state only reflects whether references were found.
                if (!newAction.isMisusePoint) {
                    mitigationRefenrenceCM.IsEnabled = false;              
                }
                if (!mitigationReferences.isEmpty)
                {
                    mitigationRefenrenceCM.IsChecked = true;
                }
                mitigationRefenrenceCM.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                mitigationRefenrenceCM.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                mitigationRefenrenceCM.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                mitigationRefenrenceCM.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                mitigationRefenrenceCM.FontSize = 10;
                mitigationRefenrenceCM.IsCheckable = true;
                

                contextMenu.Items.Add(misusePointCM);
                contextMenu.Items.Add(mitigationRefenrenceCM);
                newStateActionItem.ContextMenu = contextMenu;

                // Same duplicate test as in the update handler: an item with an equal tag means
                // the new item is dropped.
                bool itemExists = false;
                foreach (TreeViewItem tvi in stateActionSelected_tv.Items)
                {
                    string tag = (string)tvi.Tag;
                    if (tag.Equals((string)newStateActionItem.Tag))
                    {
                        itemExists = true;
                    }
                }

                if (!itemExists)
                {
                    stateActionSelected_tv.Items.Add(newStateActionItem);
                    stateActionSelected_tv.IsExpanded = true;
                }

                // Clears the editor for the next entry, as in the update and delete handlers.
                newAction = new PMisuseAn.behaviour.model.Action();
                newAction.machineName = machineName_;
                newAction.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";
                new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;
                new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;
                new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;
                new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;
                desc_l.Visibility = System.Windows.Visibility.Hidden;
                update_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                define_state_b.Visibility = System.Windows.Visibility.Hidden;
                delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                update_state_b.Visibility = System.Windows.Visibility.Hidden;
                operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                start_state_l.Visibility = System.Windows.Visibility.Hidden;
                start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                end_state_l.Visibility = System.Windows.Visibility.Hidden;
                end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                isCallableState_cb.Visibility = Visibility.Hidden;
                isCallableTransition_cb.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fills transition_policies_lb with every policy of the cluster for an existing
        /// transition. Each row holds a running number and a disabled checkbox tagged with the
        /// policy id. Boxes are pre-checked when the policy's IF attribute matches an operational
        /// attribute of the transition's event.
        /// </summary>
        private void loadStateTransitionsPolicyStatementList(behaviour.model.Transition c_transition )
        {
             int i = 1;
             // Stores all policies in policy_statements, which transition_policy_Checked later
             // scans to find DO[NILL].
             policy_statements = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
             // When loading returns null, the list box is not cleared and keeps its earlier rows.
             if (policy_statements != null)
             {
                 transition_policies_lb.Items.Clear();
                 string eventName = c_transition.associatedEevent;
                 util.PolicyStatementAnalyser policyStatementAnalyser = new util.PolicyStatementAnalyser();
                 foreach (Policy policy in policy_statements)
                 {
                     ListBoxItem policyListBoxItem = new ListBoxItem();
                     StackPanel policyStackItem = new StackPanel();
                     policyStackItem.Orientation = Orientation.Horizontal;
                     ContentPresenter counterContentPresenter = new ContentPresenter();
                     // The number is given in load order, before DO[NILL] is moved to the top. For
                     // example, if DO[NILL] is the third policy, the first row reads 3.
                     counterContentPresenter.Content = i;
                     i++;
                     CheckBox policycb = new CheckBox();
                     // The box's tag holds policy.id, which transition_policy_Checked reads back
                     // as a string to add or remove in policyIDs.
                     policycb.Tag = policy.id;
                     policycb.Content = policy.statement;
                     
                     // With no associated event, no box is pre-checked, apart from DO[NILL] below.
                     if (eventName != null)
                     {
                         behaviour.model.Event tmp_event = null;
                         foreach (behaviour.model.Event e in machine_.events)
                         {
                             if (e.name.Equals(eventName))
                             {
                                 tmp_event = e;
                                 break;
                             }
                         }
                         if (tmp_event != null)
                         {
                             // Each operational attribute of the first event with the matching
                             // name is tested. The loop breaks on the first match, since one match
                             // is enough to check the box.
                             foreach (string op_att in tmp_event.operationalAttributes_)
                             {
                                 // The same statement is tokenised again for every attribute, and
                                 // getIfAttribute gives the attribute of its IF part. A null
                                 // result means the policy has none, and that attribute is
                                 // skipped.
                                 policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                                 Attribute lhsAtt = policyStatementAnalyser.getIfAttribute();
                                 if (lhsAtt != null)
                                 {
                                     if (lhsAtt.name.Equals(op_att))
                                     {
                                         policycb.IsChecked = true;
                                         break;
                                     }
                                 }

                             }
                         }
                     }

                     // All boxes are disabled, so the user cannot toggle them; their state changes
                     // only through code.
                     policycb.IsEnabled = false;
                     
                     // The handlers are attached after the match check, so pre-checking a box
                     // above does not run transition_policy_Checked.
                     policycb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                     policycb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                     ContentPresenter policyContentPresenter = new ContentPresenter();
                     policyContentPresenter.Content = policycb;
                     counterContentPresenter.Width = 15;
                     // The statement column is the list box width less 25, leaving room for the
                     // 15-wide number column.
                     policyContentPresenter.Width = transition_policies_lb.Width - 25;
                     policyStackItem.Children.Add(counterContentPresenter);
                     policyStackItem.Children.Add(policyContentPresenter);
                     policyListBoxItem.Content = policyStackItem;
                     // The DO[NILL] statement is matched by exact text, and its box is remembered
                     // in donillcb for transition_policy_Checked.
                     if (policy.statement.Equals("DO[NILL]"))
                     {
                         donillcb = policycb;
                         // Unlike the match check, this happens after the handlers are attached.
                         // Checking the box therefore raises Checked and runs
                         // transition_policy_Checked, which toggles the DO[NILL] id in
                         // newStateTransition.policyIDs.
                         policycb.IsChecked = true;
                         donillcb.IsEnabled = false;
                         // DO[NILL] is inserted at index 0, so it is always the first row whatever
                         // its place in policy_statements.
                         transition_policies_lb.Items.Insert(0, policyListBoxItem);
                     }
                     else
                        transition_policies_lb.Items.Add(policyListBoxItem);
                 }
             }
        }

        /// <summary>
        /// Rebuilds the policy list for a transition in the same way as
        /// loadStateTransitionsPolicyStatementList. The one difference is that DO[NILL] is not
        /// checked here, so no Checked event runs while the list is built.
        /// </summary>
        private void reloadStateTransitionsPolicyStatementList(behaviour.model.Transition c_transition)
        {
            int i = 1;
            policy_statements = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
            if (policy_statements != null)
            {
                transition_policies_lb.Items.Clear();
                string eventName = c_transition.associatedEevent;
                util.PolicyStatementAnalyser policyStatementAnalyser = new util.PolicyStatementAnalyser();
                foreach (Policy policy in policy_statements)
                {
                    ListBoxItem policyListBoxItem = new ListBoxItem();
                    StackPanel policyStackItem = new StackPanel();
                    policyStackItem.Orientation = Orientation.Horizontal;
                    ContentPresenter counterContentPresenter = new ContentPresenter();
                    counterContentPresenter.Content = i;
                    i++;
                    CheckBox policycb = new CheckBox();
                    policycb.Tag = policy.id;
                    policycb.Content = policy.statement;

                    if (eventName != null)
                    {
                        behaviour.model.Event tmp_event = null;
                        foreach (behaviour.model.Event e in machine_.events)
                        {
                            if (e.name.Equals(eventName))
                            {
                                tmp_event = e;
                                break;
                            }
                        }
                        if (tmp_event != null)
                        {
                            foreach (string op_att in tmp_event.operationalAttributes_)
                            {
                                policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                                Attribute lhsAtt = policyStatementAnalyser.getIfAttribute();
                                if (lhsAtt != null)
                                {
                                    if (lhsAtt.name.Equals(op_att))
                                    {
                                        policycb.IsChecked = true;
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    policycb.IsEnabled = false;

                    policycb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    policycb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    ContentPresenter policyContentPresenter = new ContentPresenter();
                    policyContentPresenter.Content = policycb;
                    counterContentPresenter.Width = 15;
                    policyContentPresenter.Width = transition_policies_lb.Width - 25;
                    policyStackItem.Children.Add(counterContentPresenter);
                    policyStackItem.Children.Add(policyContentPresenter);
                    policyListBoxItem.Content = policyStackItem;
                    // donillcb is only moved to the top and disabled; its checked state comes from
                    // the attribute match alone, like every other box.
                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        donillcb = policycb;                        
                        donillcb.IsEnabled = false;
                        transition_policies_lb.Items.Insert(0, policyListBoxItem);
                    }
                    else
                        transition_policies_lb.Items.Add(policyListBoxItem);
                }
            }
        }

        /// <summary>
        /// Rebuilds the policy list when the associated event combo box changes, taking the event
        /// from the new selection instead of from a transition. DO[NILL] is handled as in the
        /// reload method.
        /// </summary>
        private void reloadStateTransitionsPolicyStatementList_ass_event_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = 1;
            policy_statements = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
            if (policy_statements != null)
            {
                transition_policies_lb.Items.Clear();
                // ComboBox.Text may still hold the earlier selection while SelectionChanged runs,
                // so the event name is read from the selected item instead.
                string eventName = (string)associated_event_cb.SelectedItem;
                util.PolicyStatementAnalyser policyStatementAnalyser = new util.PolicyStatementAnalyser();
                foreach (Policy policy in policy_statements)
                {
                    ListBoxItem policyListBoxItem = new ListBoxItem();
                    StackPanel policyStackItem = new StackPanel();
                    policyStackItem.Orientation = Orientation.Horizontal;
                    ContentPresenter counterContentPresenter = new ContentPresenter();
                    counterContentPresenter.Content = i;
                    i++;
                    CheckBox policycb = new CheckBox();
                    policycb.Tag = policy.id;
                    policycb.Content = policy.statement;

                    // When nothing is selected, SelectedItem is null and no box is pre-checked.
                    // The cast also expects the combo box items to be plain strings.
                    if (eventName != null)
                    {
                        behaviour.model.Event tmp_event = null;
                        foreach (behaviour.model.Event ev in machine_.events)
                        {
                            if (ev.name.Equals(eventName))
                            {
                                tmp_event = ev;
                                break;
                            }
                        }
                        if (tmp_event != null)
                        {
                            foreach (string op_att in tmp_event.operationalAttributes_)
                            {
                                policyStatementAnalyser.ifThenUnlessTokenisation(policy.statement);
                                Attribute lhsAtt = policyStatementAnalyser.getIfAttribute();
                                if (lhsAtt != null)
                                {
                                    if (lhsAtt.name.Equals(op_att))
                                    {
                                        policycb.IsChecked = true;
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    policycb.IsEnabled = false;

                    policycb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    policycb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    ContentPresenter policyContentPresenter = new ContentPresenter();
                    policyContentPresenter.Content = policycb;
                    counterContentPresenter.Width = 15;
                    policyContentPresenter.Width = transition_policies_lb.Width - 25;
                    policyStackItem.Children.Add(counterContentPresenter);
                    policyStackItem.Children.Add(policyContentPresenter);
                    policyListBoxItem.Content = policyStackItem;
                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        donillcb = policycb;
                        donillcb.IsEnabled = false;
                        transition_policies_lb.Items.Insert(0, policyListBoxItem);
                    }
                    else
                        transition_policies_lb.Items.Add(policyListBoxItem);
                }
            }
        }

        /// <summary>
        /// Reports whether this machine already has a transition with the same name, start state,
        /// end state and event that lists policyID.
        /// </summary>
        private bool existingStateTransition(string transitionName, string startState, string endState, string assEventName, int policyID)
        {
            bool setFlag = false;
             // Loads the cache from the database only when it is empty. The one-argument overload
             // fills the same field from machine_.transitions, so whichever runs first decides
             // where the list comes from.
             if (allExistingStateTransitions == null)
             {
                allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(machineName_, MainWindow.clusterName);
             }
             // Each cached transition is compared on machine, name, start state, end state and
             // event; only a match on all five goes on to the policy test.
             foreach (behaviour.model.Transition t in allExistingStateTransitions)
             {
                 if (t.machineName.Equals(machineName_) && t.transitionName.Equals(transitionName) && t.startState.Equals(startState) && t.endState.Equals(endState) && t.associatedEevent.Equals(assEventName))
                 {
                     // Ids are stored as strings, so policyID is compared in text form; for
                     // example, 7 matches "7" but not "07". The break leaves only this inner loop,
                     // and the flag stays true.
                     foreach (string p in t.policyIDs)
                     {
                         if (p.Equals(policyID.ToString()))
                         {
                             setFlag = true;
                             break;
                         }
                     }
                    
                 }
             }
             // Returns false when no transition matches, including when the cache is empty.
             return setFlag;
        }

        /// <summary>
        /// Reports whether any transition of this machine already uses transitionName, whatever its
        /// states, event or policies.
        /// </summary>
        private bool existingStateTransition( string transitionName)
        {
            bool setFlag = false;
             // Falls back to the machine's own transitions list rather than the database. Once
             // set, the field keeps pointing at that list for both overloads.
             if (allExistingStateTransitions == null)
             {
                allExistingStateTransitions = machine_.transitions;
             }
             foreach (behaviour.model.Transition t in allExistingStateTransitions)
             {
                 // Only the machine and the name are compared, and the loop stops at the first
                 // hit.
                 if (t.machineName.Equals(machineName_)  && t.transitionName.Equals(transitionName))
                 {                     
                         setFlag = true;
                         break;                   
                 }
             }
             return setFlag;
        }

        /// <summary>
        /// Runs for both Checked and Unchecked on every policy box, toggling the box's policy id in
        /// newStateTransition.policyIDs. The f_empty_p and f_cont_p flags then keep DO[NILL] in
        /// line with the other policies. donillcb must already have been set by one of the list
        /// builders.
        /// </summary>
        void transition_policy_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox tmp_cb = (CheckBox)sender;
            // The tag holds policy.id as set by the list builders, so the id is read back as a
            // string.
            string selectedPolicyID = (string)tmp_cb.Tag;
            
            // newStateTransition is created here with only the machine name, if no transition is
            // being edited yet.
            if (newStateTransition == null)
            {
                newStateTransition = new behaviour.model.Transition();
                newStateTransition.machineName = machineName_;
            }
            // The id is toggled rather than set from IsChecked: an id already present is removed
            // and a missing one is added. This only stays in step with the box because each change
            // raises exactly one Checked or Unchecked.
            if (newStateTransition.policyIDs.Contains(selectedPolicyID))
            {
                newStateTransition.removePolicyPD(selectedPolicyID);
            }
            else
            {
                newStateTransition.addPolicyID(selectedPolicyID);
            }

            // When the last id is removed, DO[NILL] is checked once. f_empty_p is set first, so
            // the nested call raised by checking donillcb sees it already set; that nested call
            // adds the DO[NILL] id.
            if (newStateTransition.policyIDs.Count() == 0)
            {
                if (!f_empty_p)
                {
                    f_empty_p = true;
                    // Setting donillcb.IsChecked re-enters this handler, because the same handler
                    // is attached to donillcb.
                    donillcb.IsEnabled = false;
                    donillcb.IsChecked = true;
                }
            }
            // Any other policy box clears both flags and unchecks DO[NILL]. If DO[NILL] was
            // checked, the nested Unchecked call removes its id from policyIDs.
            if (!(tmp_cb.Content.Equals("DO[NILL]")))
            {
                f_cont_p = false;
                f_empty_p = false;
                // Both flags are cleared before this line, so the empty-list and DO[NILL] branches
                // in the nested call can run again.
                donillcb.IsChecked = false;
                donillcb.IsEnabled = false;
            }

            else if (tmp_cb.Content.Equals("DO[NILL]") && newStateTransition.policyIDs.Count() > 0)
            {
                // f_cont_p makes this clean-up run once until another policy box clears the flag.
                if (!f_cont_p)
                {
                    f_cont_p = true;
                    // The DO[NILL] policy is found by its statement text in policy_statements, as
                    // loaded by the last list builder.
                    foreach (Policy p in policy_statements)
                    {
                        if (p.statement.Equals("DO[NILL]"))
                        {
                            // The DO[NILL] id is removed only when another id is also present. For
                            // example, with ids 4 and the DO[NILL] id, only 4 stays; with the
                            // DO[NILL] id alone, it is kept.
                            if (newStateTransition.policyIDs.Count() > 1)
                            {
                                // The id is removed directly from the list, and then unchecking
                                // donillcb runs this handler again through Unchecked.
                                newStateTransition.policyIDs.Remove(p.id);
                                donillcb.IsEnabled = false;
                                donillcb.IsChecked = false;
                                break;
                            }
                        }
                    }

                }
            }
        }
    }
}
