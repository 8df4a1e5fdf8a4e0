/*
 * Creates, edits and deletes the transitions of the state machine shown in this window. It also
 * provides a helper that picks a numeric node id for an MSAGL graph. Each button handler reads the
 * transition name and the start-state, end-state and event combo boxes, and stops at the first
 * empty field with a message. Otherwise it changes the shared newStateTransition object, the
 * machine_ model and the stored data through MisUseAnObjectsDB. The transitions tree view mirrors
 * the model, and each node's Tag holds the comma-joined key used later to find that node again.
 * After a successful change, each handler sets newStateTransition to a blank transition of the
 * same machine and cluster, clears and hides the editing controls, and redraws the graph.
 */
using System;
using System.Collections.Generic;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Msagl.Drawing;


namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddStateMachineWindow.xaml
    /// </summary>
    public partial class AddStateMachineWindow : Window
    {
        /// <summary>
        /// Adds a new transition built from the form. It first checks that every field is filled
        /// and that existingStateTransition does not report the trimmed name. On success it saves
        /// the whole machine, adds a tree node with a two-item context menu, and resets the form.
        /// </summary>
        private void apply_new_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            string transitionName = new_ent_name_tb.Text;
            transitionName=transitionName.Trim();
            
          
            
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            // Only the name is trimmed. The three combo-box texts are used as typed, so a combo
            // text made of spaces passes the empty checks below.
            string startState = start_state_cb.Text; 
            string endState = end_state_cb.Text;
            string associatedEvent = associated_event_cb.Text;
            
            // The checks run in this order and only the first failing one is reported. A failed
            // check leaves the form, the model and the tree untouched.
            if (transitionName.Count() == 0)
            {
                 MessageBoxResult result = MessageBox.Show(this, "Transition name field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (startState.Count()==0)
            {
              MessageBoxResult result = MessageBox.Show(this, "start state field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (endState.Count() == 0)
            {
               MessageBoxResult result = MessageBox.Show(this, "end state field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (associatedEvent.Count()==0)
            {
               MessageBoxResult result = MessageBox.Show(this, "associated event field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            }else if (existingStateTransition(transitionName))
            {
                 // The clash test runs after the empty checks and is given only the name. A
                 // transition with an existing name is refused even when its states and event
                 // differ.
                 MessageBoxResult result = MessageBox.Show(this, transitionName+" already exist", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            } 
            
            else
            {
                
                // When newStateTransition is null, a fresh one is made and tied to this machine
                // and the current cluster before the form values are copied in. Otherwise the
                // object left by the last reset is reused.
                if (newStateTransition==null)
                {
                    newStateTransition = new Transition();
                    newStateTransition.machineName = this.machineName_;
                    newStateTransition.clusterName = MainWindow.clusterName;

                    // even the transition states are not referring to the defined ones in state transition machine class
                    // yet we should initialize this machineName for this new transition

                   

                  
                }

                // Only name, start state, end state, event and the callable flag are written here.
                // Anything else already on the shared object stays as it is and goes into the
                // model with it.
                newStateTransition.transitionName = transitionName; 
                newStateTransition.startState = startState; 
                newStateTransition.endState = endState; 
                newStateTransition.associatedEevent = associatedEvent; 
               

                // IsChecked is a nullable bool, so an indeterminate checkbox (null) counts as not
                // callable.
                if (isCallableTransition_cb.IsChecked == true)
                {
                    newStateTransition.isCallable = true;
                }else
                {
                     newStateTransition.isCallable = false;
                }
                // add the new transition to the state machine
                machine_.addStateTransition(newStateTransition);
                // save the state machine to DB
                MisUseAnObjectsDB.addStateMachineDB(this.machine_,
                    MainWindow.clusterName);  //** this will update the statemachine properties ** //
                // The held list of transitions is set to null without being reloaded here. The
                // delete handler, by contrast, reloads it from the database.
                allExistingStateTransitions = null;
                // The tag key format is name,machine,start,end,event, for example
                // t1,m1,Idle,Busy,go. The update handler rebuilds this exact string and the delete
                // handler splits it on commas to find the node, so a comma inside any field shifts
                // the parts.
                string tag = newStateTransition.transitionName + ","
                       + newStateTransition.machineName + ","
                       + newStateTransition.startState + ","
                       + newStateTransition.endState + ","
                       + newStateTransition.associatedEevent;
                // The display text is name(start,end,event), for example t1(Idle,Busy,go).
                string head = newStateTransition.transitionName + "("
                        + newStateTransition.startState + ","
                        + newStateTransition.endState + ","
                        + newStateTransition.associatedEevent + ")";
                // The header string is compared with the entries of the tree's Items, and the node
                // is added only when no entry equals it.
                if (!transitions.Items.Contains(head))
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = head;
                    item.Tag = tag;
                    item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                    // Background colours are applied in order: OrangeRed for a misuse point, then
                    // Green overwrites it when stored mitigation references exist. A misuse point
                    // that has references therefore shows green.
                    if (newStateTransition.isMisusePoint== true)
                    {
                        item.Background = Brushes.OrangeRed;
                    }
                    // Mitigation references are read from the database by transition name, machine
                    // name and cluster, not taken from the in-memory object.
                    MitigationReferences mitRef = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(newStateTransition.transitionName, 
                                                                                                    machineName_, MainWindow.clusterName);
                    if (!mitRef.isEmpty)
                    {
                        item.Background = Brushes.Green;
                   }
                    // Each node gets its own context menu whose two checkable items carry the same
                    // tag as the node. This lets their handlers tell which transition was clicked.
                    ContextMenu contextMenu = new ContextMenu();
                    contextMenu.Height = 60;
                    contextMenu.Width = 150;

                    MenuItem misusePoint = new MenuItem();
                    misusePoint.Header = "misuse point";
                    misusePoint.Tag = tag;
                    // IsChecked is set before the handlers are attached, so setting the starting
                    // state does not run misuse_point_transition_clicked.
                    if (newStateTransition.isMisusePoint== true)
                    {
                        misusePoint.IsChecked = true;
                    }
                    // Checked and Unchecked share one handler, so it runs on both toggles with the
                    // menu item as sender.
                    misusePoint.AddHandler(MenuItem.CheckedEvent,
                      new RoutedEventHandler(misuse_point_transition_clicked));
                    misusePoint.AddHandler(MenuItem.UncheckedEvent,
                     new RoutedEventHandler(misuse_point_transition_clicked));
                    misusePoint.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    misusePoint.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    misusePoint.FontSize = 10;

                    // IsCheckable lets a click toggle the check mark, which is what raises the
                    // Checked and Unchecked events.
                    misusePoint.IsCheckable = true;

                    MenuItem mitigationReferences = new MenuItem();
                    mitigationReferences.Header = "Mitigation references";
                    mitigationReferences.Tag = tag;
                    // The item is disabled unless the transition is a misuse point. It may still
                    // show checked when references are stored, because the two settings are made
                    // independently.
                    if (!(newStateTransition.isMisusePoint== true))
                    {
                        mitigationReferences.IsEnabled = false;
                    }
                    if (!mitRef.isEmpty)
                    {
                        mitigationReferences.IsChecked = true;
                    }

                    mitigationReferences.AddHandler(MenuItem.CheckedEvent,
                    new RoutedEventHandler(mitigation_references_transition_clicked));
                    mitigationReferences.AddHandler(MenuItem.UncheckedEvent,
                    new RoutedEventHandler(mitigation_references_transition_clicked));
                    mitigationReferences.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    mitigationReferences.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    mitigationReferences.FontSize = 10;

                    mitigationReferences.IsCheckable = true;

                    contextMenu.Items.Add(misusePoint);
                    contextMenu.Items.Add(mitigationReferences);

                    item.ContextMenu = contextMenu;
                    // The node is appended after any transitions already in the tree.
                    transitions.Items.Add(item);
                }


                //set new transition object to blank
                newStateTransition = new Transition();
                // The reset keeps the blank object tied to this machine and cluster, so the next
                // apply starts from a clean transition of the same machine.
                newStateTransition.machineName = this.machineName_;
                newStateTransition.clusterName = MainWindow.clusterName;

                // Clearing the fields does not touch the stored transition, because the model and
                // database were already updated above.
                new_ent_name_tb.Text = "";
                start_state_cb.Text = "";
                end_state_cb.Text = "";
                associated_event_cb.Text = "";
                // The policy statement list is reloaded for the blank transition rather than for
                // the one just saved.
                this.loadStateTransitionsPolicyStatementList(newStateTransition);
                // hide the editing controls
                new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;
                // The whole editing panel is hidden, including the event, state and state-action
                // controls as well as the transition ones.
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


                // The policy group is hidden with the rest, so the list reloaded above is not
                // visible after this handler.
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
                isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;

                // update the machine graph to include the new transition
                genStateMachineGraph();

            }
        }
        
        /// <summary>
        /// Rewrites the transition held in newStateTransition with the form values. It removes the
        /// old tree node found by the object's current fields, updates and saves the machine, then
        /// adds a node for the new values.
        /// </summary>
        private void update_new_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            string transitionName = new_ent_name_tb.Text;
            transitionName = transitionName.Trim();
           
          
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            string startState = start_state_cb.Text;
            string endState = end_state_cb.Text;
            string associatedEvent = associated_event_cb.Text;
            
            // These are the same empty-field checks as when adding, but there is no duplicate-name
            // check, so a name already used by another transition is not refused here.
            if (transitionName.Count() == 0)
            {
                 MessageBoxResult result = MessageBox.Show(this, "Transition name field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            }else if (startState.Count()==0)
            {
              MessageBoxResult result = MessageBox.Show(this, "start state field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (endState.Count() == 0)
            {
               MessageBoxResult result = MessageBox.Show(this, "end state field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (associatedEvent.Count()==0)
            {
               MessageBoxResult result = MessageBox.Show(this, "associated event field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            }else
            {
                
                // With no current transition there is nothing to update. The method returns
                // without changing the form, model or tree, and the editing controls stay visible.
                if (newStateTransition==null)
                {
                    return;
                }
                       
                // This key is built from the object's old values, before the form values overwrite
                // them below. Built after the assignments, it would describe the new values and
                // the old node would stay in the tree.
                string tag = newStateTransition.transitionName + ","
                       + newStateTransition.machineName + ","
                       + newStateTransition.startState + ","
                       + newStateTransition.endState + ","
                       + newStateTransition.associatedEevent;
                       
                // The loop stops at the first match, so it never goes on enumerating Items after
                // removing from them. Each entry is cast to TreeViewItem and its Tag to string.
                foreach( TreeViewItem item in transitions.Items )
                {
                    string itemTag = (string)item.Tag;
                    if (itemTag.Equals(tag))
                    {
                        transitions.Items.Remove(item);
                        break;
                    }
                }
                
                // The shared object is changed in place, so updateStateTransition receives it with
                // the new values already set, including a possibly changed name.
                newStateTransition.transitionName = transitionName; 
                newStateTransition.startState = startState; 
                newStateTransition.endState = endState; 
                newStateTransition.associatedEevent = associatedEvent; 

                if (isCallableTransition_cb.IsChecked == true)
                {
                    newStateTransition.isCallable = true;
                }else
                {
                     newStateTransition.isCallable = false;
                }
                // update the transition in the state machine
                machine_.updateStateTransition(newStateTransition);
                // save the state machine to DB
                MisUseAnObjectsDB.addStateMachineDB(this.machine_,
                    MainWindow.clusterName);  //** this will update the statemachine properties ** //
                // The tag is rebuilt from the new values so the replacement node matches what the
                // next update or delete looks for.
                tag = newStateTransition.transitionName + ","
                       + newStateTransition.machineName + ","
                       + newStateTransition.startState + ","
                       + newStateTransition.endState + ","
                       + newStateTransition.associatedEevent;
                string head = newStateTransition.transitionName + "("
                        + newStateTransition.startState + ","
                        + newStateTransition.endState + ","
                        + newStateTransition.associatedEevent + ")";
                // From here the node is built exactly as in the add handler, with the same
                // colours, context menu and handlers.
                if (!transitions.Items.Contains(head))
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = head;
                    item.Tag = tag;
                    item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                    if (newStateTransition.isMisusePoint== true)
                    {
                        item.Background = Brushes.OrangeRed;
                    }
                    MitigationReferences mitRef = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(newStateTransition.transitionName, 
                                                                                                    machineName_, MainWindow.clusterName);
                    if (!mitRef.isEmpty)
                    {
                        item.Background = Brushes.Green;
                   }
                    ContextMenu contextMenu = new ContextMenu();
                    contextMenu.Height = 60;
                    contextMenu.Width = 150;

                    MenuItem misusePoint = new MenuItem();
                    misusePoint.Header = "misuse point";
                    misusePoint.Tag = tag;
                    if (newStateTransition.isMisusePoint== true)
                    {
                        misusePoint.IsChecked = true;
                    }
                    misusePoint.AddHandler(MenuItem.CheckedEvent,
                      new RoutedEventHandler(misuse_point_transition_clicked));
                    misusePoint.AddHandler(MenuItem.UncheckedEvent,
                     new RoutedEventHandler(misuse_point_transition_clicked));
                    misusePoint.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    misusePoint.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    misusePoint.FontSize = 10;

                    misusePoint.IsCheckable = true;

                    MenuItem mitigationReferences = new MenuItem();
                    mitigationReferences.Header = "Mitigation references";
                    mitigationReferences.Tag = tag;
                    if (!(newStateTransition.isMisusePoint== true))
                    {
                        mitigationReferences.IsEnabled = false;
                    }
                    if (!mitRef.isEmpty)
                    {
                        mitigationReferences.IsChecked = true;
                    }

                    mitigationReferences.AddHandler(MenuItem.CheckedEvent,
                    new RoutedEventHandler(mitigation_references_transition_clicked));
                    mitigationReferences.AddHandler(MenuItem.UncheckedEvent,
                    new RoutedEventHandler(mitigation_references_transition_clicked));
                    mitigationReferences.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    mitigationReferences.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    mitigationReferences.FontSize = 10;

                    mitigationReferences.IsCheckable = true;

                    contextMenu.Items.Add(misusePoint);
                    contextMenu.Items.Add(mitigationReferences);

                    item.ContextMenu = contextMenu;
                    transitions.Items.Add(item);
                }


                //set new transition object to blank
                newStateTransition = new Transition();
                // As after adding, the blank object keeps this machine and cluster for the next
                // edit.
                newStateTransition.machineName = this.machineName_;
                newStateTransition.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                start_state_cb.Text = "";
                end_state_cb.Text = "";
                associated_event_cb.Text = "";
               
                // The policy statement list is reloaded for the blank transition, not the edited
                // one.
                this.loadStateTransitionsPolicyStatementList(newStateTransition);
                // hide the editing controls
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
                isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;

                genStateMachineGraph();
                
            }
        }
        
        /// <summary>
        /// Deletes the transition described by the form after a Yes/No confirmation. It removes the
        /// stored transition, drops it from machine_ and saves the machine, reloads this machine's
        /// transitions, and removes the matching tree node.
        /// </summary>
        private void delete_state_transition_b_Click(object sender, RoutedEventArgs e)
        {
            
            string transitionName = new_ent_name_tb.Text;
            transitionName = transitionName.Trim();
          
            
            transitionName = transitionName.TrimEnd('\n');
            transitionName = transitionName.TrimEnd('\r');
            string startState = start_state_cb.Text; 
            string endState = end_state_cb.Text;
            string associatedEvent = associated_event_cb.Text;
            
            // Deletion needs all four fields because the tree lookup below compares name, start
            // state, end state and event, and the database call receives them on the object.
            if (transitionName.Count() == 0)
            {
                 MessageBoxResult result = MessageBox.Show(this, "Transition name field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            }else if (startState.Count()==0)
            {
              MessageBoxResult result = MessageBox.Show(this, "start state field is empty", "error",
                                          MessageBoxButton.OK,
                                          MessageBoxImage.Asterisk);
            
            }else if (endState.Count() == 0)
            {
               MessageBoxResult result = MessageBox.Show(this, "end state field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            }else if (associatedEvent.Count()==0)
            {
               MessageBoxResult result = MessageBox.Show(this, "associated event field is empty", "error",
                                          MessageBoxButton.OK, 
                                          MessageBoxImage.Asterisk);
            
            } 
            
            else
            {
                
                if (newStateTransition==null)
                {
                    newStateTransition = new Transition();
                    newStateTransition.machineName = this.machineName_;
                    newStateTransition.clusterName = MainWindow.clusterName;
                }

                // The form values are copied into the shared object before the confirmation, so
                // answering No still leaves newStateTransition holding them.
                newStateTransition.transitionName = transitionName; 
                newStateTransition.startState = startState; 
                newStateTransition.endState = endState; 
                newStateTransition.associatedEevent = associatedEvent; 
               
               MessageBoxResult confirmResult = MessageBox.Show(this, transitionName+
                                                    " transition will be deleted permanently!", "Confirm",
                                                     MessageBoxButton.YesNo,
                                                     MessageBoxImage.Asterisk);
               // Returning here happens before any database, model or tree change.
               if (confirmResult ==  MessageBoxResult.No)
               {
                 return;
               }
                // The stored transition is removed first, with the whole object and the cluster
                // passed to the database layer.
                MisUseAnObjectsDB.deleteStateTransitionDBTransStateEvent(newStateTransition, 
                                                MainWindow.clusterName);
                // The model is changed only when a machine is loaded. The transition is removed by
                // name alone, then the whole machine is written back so its saved transition list
                // no longer has it.
                if (machine_ !=null)
                {

                  // remove the transition from the state machine and save the machine
                  machine_.removeStateTransition(newStateTransition.transitionName);
                   
                   
                  MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);
                }
                // reload the existing transitions of this machine

                this.allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(this.machineName_,
                                                        MainWindow.clusterName);

                //set new transition object to blank
                newStateTransition = new Transition();
                newStateTransition.machineName = this.machineName_;
                newStateTransition.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                // Delete also unlocks the name box and re-enables the three combo boxes, which the
                // add and update handlers leave as they are.
                new_ent_name_tb.IsReadOnly = false;
                start_state_cb.Text = "";
                start_state_cb.IsEnabled = true;
                end_state_cb.Text = "";
                end_state_cb.IsEnabled = true;
                associated_event_cb.Text = "";
                associated_event_cb.IsEnabled = true;
             
                // The policy statement list is reloaded for the blank transition.
                this.loadStateTransitionsPolicyStatementList(newStateTransition);
                // hide the editing controls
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
                isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;
                
                // The tree lookup runs after the controls are cleared, but it uses the local
                // values read from the form at the start of the method.
                string tag;
                string transName, machineName, startS, endS, assEvent;
                
                foreach( TreeViewItem item in this.transitions.Items )
                {
                   tag = (string)item.Tag;
                   
                   // A node tagged "new" is skipped because that tag has no five comma-separated
                   // parts to split.
                   if (!tag.Equals("new")) // if this is not the added transition
                   {
                       // For example, the tag t1,m1,Idle,Busy,go splits into five parts. The node
                       // is removed only when all five equal the form's name, this window's
                       // machine name and the form's states and event, and the loop stops at the
                       // first such node.
                       string[] pars = tag.Split(',');
                       transName = pars[0];
                       machineName = pars[1];
                       startS=pars[2];
                       endS=pars[3];
                       assEvent=pars[4];
                       if (transName.Equals(transitionName) && machineName.Equals(this.machineName_) && startS.Equals(startState) && 
                            endS.Equals(endState) && assEvent.Equals(associatedEvent))
                       {
                          this.transitions.Items.Remove(item);
                          break;
                       }
                   }
                }
                genStateMachineGraph();
            }
        }

        
        /// <summary>
        /// Returns a numeric string to use as a node id by scanning graph.NodeMap once. The counter
        /// starts at 0 and goes up by one each time the visited entry's key equals the current
        /// counter as text.
        /// </summary>
        internal static string genNodeID(Graph graph)
        {
            int counter = 0;
            
            foreach (System.Collections.DictionaryEntry entry in graph.NodeMap)
            {
                // Every key is cast to string, so the map is expected to hold string keys only.
                string key = (string)entry.Key;
                // For example, keys visited in the order "0", "1", "x" give counter 2 and the
                // result "2". A key is matched only against the counter value at the moment it is
                // visited, so the result depends on the order in which the map yields its entries.
                if(key.Equals(""+counter))
                {
                    counter++;
                }
                
            }
            
            return ""+counter;
        }
    }
}
