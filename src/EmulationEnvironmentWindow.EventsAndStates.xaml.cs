/*
 * Handles the editing of events and states for the source agent's assigned state machine and
 * writes changes to MisUseAnObjectsDB as soon as they are made. Events and states share one name
 * box and one description box. The item being edited is held in newEvent or newState, which is
 * created on first use and replaced after an apply. The handlers check the trimmed name and refuse
 * duplicates unless isEventUpdate or isStateUpdate is set. They then save, reload the
 * allExisitngEvents cache, clear and hide the editor, and redraw the graph; loadingTriggers
 * silences the trigger handler while checkboxes are reset in code.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PMisuseAn.behaviour.model;
using Microsoft.Msagl.GraphViewerGdi;
using Microsoft.Msagl.Drawing;
using PMisuseAn.io;
using System.Collections.Generic;

namespace PMisuseAn
{
	public partial class EmulationEnvironmentWindow : Window
	{
        /// <summary>
        /// Handler for an operational-attribute checkbox whose Tag holds the attribute name. It
        /// toggles by list membership, not by IsChecked: an attribute already on newEvent is
        /// removed and its stored row deleted, otherwise it is added and stored. Before the toggle,
        /// the name, description and request/response type are copied from the form onto newEvent,
        /// so an event that is still being typed takes shape as attributes are picked.
        /// </summary>
        private void event_op_att_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox letsee = (CheckBox)sender;
            string atname = (string)letsee.Tag;
            string evtNAme = new_ent_name_tb.Text;
            // Trim removes leading and trailing whitespace, including line breaks, so a name made
            // only of spaces or newlines ends up empty and is refused below.
            evtNAme = evtNAme.Trim();
            evtNAme = evtNAme.TrimEnd('\n');
            evtNAme = evtNAme.TrimEnd('\r');
            if (evtNAme.Count() == 0)
            {
                MessageBoxResult command =
                  MessageBox.Show(this, "NULL event name...", "error",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // The box is cleared again so the form does not show an attribute that was never
                // recorded against any event.
                letsee.IsChecked = false;
                return;
            }
            // The duplicate check runs only when creating; in update mode it is skipped, so the
            // name of an event that already exists is accepted.
            if (!isEventUpdate)
            {
                if (existingEvent(evtNAme))
                {
                    MessageBoxResult command =
                      MessageBox.Show(this, evtNAme + " event already exist...", "Conflict",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    letsee.IsChecked = false;
                    return;
                }
            }
            // newEvent is created lazily and bound to the agent's machine and the current cluster;
            // the attribute, trigger and apply handlers all fill the same object, so choices made
            // before apply are kept on it.
            if (newEvent == null)
            {
                newEvent = new Event();
                newEvent.machineName = source_agent.assignedMachine.machineName;
                newEvent.clusterName = MainWindow.clusterName;
            }

            string evt_dpn = new_ent_desc_tb.Text;

            newEvent.name = evtNAme;
            newEvent.description = evt_dpn;
  
            String new_evt_tpe = "";
            if (request_event_rb.IsChecked == true)
            {
                new_evt_tpe = "request";
            }
            else
            {
                new_evt_tpe = "response";
            }
   
            newEvent.type = new_evt_tpe;

            // Example: with attributes {a, b} on newEvent, a change on box b removes b and deletes
            // its row, leaving {a}, while a change on box c adds c and stores one row for it.
            if (newEvent.operationalAttributes_.Contains(atname))
            {
                newEvent.removeOperationalAttribute(atname);
                // Deletion is keyed by attribute, event name, machine and cluster, while the add
                // call below is given the whole event object.
                MisUseAnObjectsDB.deleteEventOperationalAttributeDB(atname, evtNAme, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
            }
            else
            {
                newEvent.addOperationalAttribute(atname);
                MisUseAnObjectsDB.addEventOperationalAttributeDB(newEvent, atname, MainWindow.clusterName);
            }
        }
        /// <summary>
        /// Reports whether an event with exactly this name exists for the agent's machine. The list
        /// is read from the store only when the cache is still null and is then kept in
        /// allExisitngEvents; the apply, update and delete handlers reload it after they change the
        /// store. Names are compared with string Equals, so case matters: "Login" and "login" count
        /// as two different events.
        /// </summary>
        private bool existingEvent(string eventName)
        {
            bool existing = false;
            if (allExisitngEvents == null)
            {
                allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
            }
            foreach (Event xxx in allExisitngEvents)
            {
                if (xxx.name.Equals(eventName))
                {
                    existing = true;
                    break;
                }

            }
            return existing;
        }
        /// <summary>
        /// Handler for the trigger checkboxes; the Tag holds the trigger name. While
        /// loadingTriggers is set it does nothing, which lets the form-reset code clear the boxes
        /// without deleting each trigger from the stored event. Otherwise it validates the name
        /// like the attribute handler and toggles the trigger on newEvent.
        /// </summary>
        private void new_event_trigger_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (!loadingTriggers)
            {
                CheckBox letsee = (CheckBox)sender;

                string evtNAme = new_ent_name_tb.Text;
                evtNAme = evtNAme.Trim();
                evtNAme = evtNAme.TrimEnd('\n');
                evtNAme = evtNAme.TrimEnd('\r');
                if (evtNAme.Count() == 0)
                {
                    MessageBoxResult command =
                      MessageBox.Show(this, "NULL event name...", "error",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    letsee.IsChecked = false;
                    return;
                }
                if (!isEventUpdate)
                {
                    if (existingEvent(evtNAme))
                    {
                        MessageBoxResult command =
                          MessageBox.Show(this, evtNAme + " event already exist...", "Conflict",
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        letsee.IsChecked = false;
                        return;
                    }
                }
                if (newEvent == null)
                {
                    newEvent = new Event();
                    newEvent.machineName = source_agent.assignedMachine.machineName;
                    newEvent.clusterName = MainWindow.clusterName;
                }
                // Unlike the attribute handler, this one does not copy the description, so
                // newEvent keeps whatever description it already had.
                newEvent.name = evtNAme;

                String new_evt_tpe = "";
                if (request_event_rb.IsChecked == true)
                {
                    new_evt_tpe = "request";
                }
                else
                {
                    new_evt_tpe = "response";
                }

                newEvent.type = new_evt_tpe;

                // A trigger already on the event is removed and its row deleted; a new trigger is
                // added and the whole event is passed to addEventDB rather than to a per-trigger
                // call.
                string evtTrigger = (string)letsee.Tag;
                if (newEvent.triggers.Contains(evtTrigger))
                {
                    newEvent.removeTrigger(evtTrigger);
                    MisUseAnObjectsDB.deleteEventTriggerDB(newEvent.name, evtTrigger, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                }
                else
                {
                    newEvent.addTrigger(evtTrigger);
                    MisUseAnObjectsDB.addEventDB(newEvent, MainWindow.clusterName);

                }
            }
        }
        /// <summary>
        /// Saves edits to the event under edit, then resets the form. When newEvent is null nothing
        /// is saved: a fresh Event with only its cluster set is created and the form stays as it
        /// is. Otherwise the name, description and request/response type are written onto newEvent,
        /// stored with updateEventDB, and the cache, form and graph are refreshed.
        /// </summary>
        private void update_event_b_Click(object sender, RoutedEventArgs e)
        {
            string evtNAme = new_ent_name_tb.Text;

            evtNAme = evtNAme.Trim();
            evtNAme = evtNAme.TrimEnd('\n');
            evtNAme = evtNAme.TrimEnd('\r');

            if (evtNAme.Count() == 0)
            {
                MessageBoxResult command =
                  MessageBox.Show(this, "NULL event name...", "error",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // As in the other event handlers, a duplicate name blocks only when not in update
            // mode.
            if (!isEventUpdate)
            {
                if (existingEvent(evtNAme))
                {
                    MessageBoxResult command =
                      MessageBox.Show(this, evtNAme + " event already exist...", "Conflict",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            if (newEvent == null)
            {
                newEvent = new Event();
                newEvent.clusterName = MainWindow.clusterName;
            }
            else
            {

                string evt_dpn = new_ent_desc_tb.Text;
                newEvent.name = evtNAme;
                newEvent.description = evt_dpn;

                String new_evt_tpe = "";
                if (request_event_rb.IsChecked == true)
                {
                    new_evt_tpe = "request";
                }
                else
                {
                    new_evt_tpe = "response";
                }
                newEvent.type = new_evt_tpe;




                // The event is stored before the cache reload, so the reloaded list already holds
                // the edited name and details.
                MisUseAnObjectsDB.updateEventDB(newEvent, MainWindow.clusterName);

                allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // A fresh event bound to the same machine and cluster is ready for the next entry,
                // so the next attribute or trigger change does not start from the saved object.
                newEvent = new Event();
                newEvent.machineName = source_agent.assignedMachine.machineName;
                newEvent.clusterName = MainWindow.clusterName;


                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";
                // Raising loadingTriggers makes the trigger handler ignore the Unchecked events
                // these resets fire; it has to be lowered again afterwards, or the user's own
                // clicks on the trigger boxes would be ignored as well.
                loadingTriggers = true;
                time_event_cb.IsChecked = false;
                call_event_cb.IsChecked = false;
                signal_event_cb.IsChecked = false;
                change_event_cb.IsChecked = false;
                loadingTriggers = false;

                // The editor controls for events, states, actions and transitions are all hidden,
                // returning the panel to its idle look.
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
                // The graph is rebuilt for the agent so that it reflects the stored change.
                genStateMachineGraph(source_agent.agentName);
            }
        }
        /// <summary>
        /// Deletes the event named in the form after a Yes/No confirmation. It removes the event
        /// from the store first, then from the in-memory machine, then reloads the cache and
        /// removes the item from the events tree before reloading transitions. An empty name skips
        /// all of that, and only the graph redraw at the end runs.
        /// </summary>
        private void delete_event_b_Click(object sender, RoutedEventArgs e)
        {
            string evtNAme = new_ent_name_tb.Text;
            evtNAme = evtNAme.Trim();
            evtNAme = evtNAme.TrimEnd('\n');
            evtNAme = evtNAme.TrimEnd('\r');
            if (evtNAme.Count() > 0)
            {
                MessageBoxResult msgResult =
                  MessageBox.Show(this, "confirm delete of " + evtNAme + " event", "Confirm",
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                // Answering No returns before anything is changed in the store or on screen.
                if (msgResult == MessageBoxResult.No)
                {
                    return;
                }
                // The store delete is keyed by machine name, event name and cluster.
                MisUseAnObjectsDB.deleteEventDB(this.source_agent.assignedMachine.machineName, evtNAme, MainWindow.clusterName);
                if (this.source_agent.assignedMachine != null)
                {
                    // The event is also taken off the machine object held by the window, so that
                    // object no longer lists it.
                    this.source_agent.assignedMachine.removeEvent(evtNAme);
                }




                allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
                newEvent = new Event();
                newEvent.machineName = source_agent.assignedMachine.machineName;
                newEvent.clusterName = MainWindow.clusterName;


                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";
                loadingTriggers = true;
                time_event_cb.IsChecked = false;
                call_event_cb.IsChecked = false;
                signal_event_cb.IsChecked = false;
                change_event_cb.IsChecked = false;
                loadingTriggers = false;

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
                // The tree item is found by its Tag, which apply_new_event_b_Click sets to the
                // event name. The loop breaks right after Remove because changing Items while a
                // foreach is still walking it throws.
                foreach (TreeViewItem evtt in events.Items)
                {
                    if (evtt.Tag.Equals(evtNAme))
                    {
                        events.Items.Remove(evtt);
                        break;
                    }
                }
                // Transitions are reloaded after the event is gone, so the transition list is
                // rebuilt from the store.
                loadTransitions();
            }
            // This redraw sits outside the name check and runs even when nothing was deleted.
            genStateMachineGraph(source_agent.agentName);
        }
        /// <summary>
        /// Creates a new event from the form. After the name checks, newEvent receives the name,
        /// description and request/response type and is stored with addEventDB. A tree item tagged
        /// with the name is then added to the events tree, the cache is reloaded, and the form is
        /// cleared and hidden. No graph redraw happens here.
        /// </summary>
        private void apply_new_event_b_Click(object sender, RoutedEventArgs e)
        {
            string evtNAme = new_ent_name_tb.Text;
            evtNAme = evtNAme.Trim();
            evtNAme = evtNAme.TrimEnd('\n');
            evtNAme = evtNAme.TrimEnd('\r');
            if (evtNAme.Count() == 0)
            {
                MessageBoxResult command =
                  MessageBox.Show(this, "NULL event name...", "error",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Refusing an existing name here stops a second addEventDB for the same event name.
            if (!isEventUpdate)
            {
                if (existingEvent(evtNAme))
                {
                    MessageBoxResult command =
                      MessageBox.Show(this, evtNAme + " event already exist...", "Conflict",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            if (newEvent == null)
            {
                newEvent = new Event();
                newEvent.machineName = source_agent.assignedMachine.machineName;
                newEvent.clusterName = MainWindow.clusterName;
            }

            string evt_dpn = new_ent_desc_tb.Text;

            newEvent.name = evtNAme;
            newEvent.description = evt_dpn;

            String new_evt_tpe = "";
            if (request_event_rb.IsChecked == true)
            {
                new_evt_tpe = "request";
            }
            else
            {
                new_evt_tpe = "response";
            }
            newEvent.type = new_evt_tpe;

            // Any triggers and attributes picked before apply are already on newEvent, because
            // those handlers fill the same object, so they are stored together with it.
            MisUseAnObjectsDB.addEventDB(newEvent, MainWindow.clusterName);

            // The Tag carries the event name, which delete_event_b_Click compares against to find
            // this item again.
            TreeViewItem one = new TreeViewItem();
            one.Tag = newEvent.name;
            one.Header = newEvent.name;
            one.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
            events.Items.Add(one);

            // Reloading here is what makes existingEvent refuse this name next time; without it, a
            // cache that was already loaded would still lack the new event.
            allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
            newEvent = new Event();
            newEvent.machineName = this.source_agent.assignedMachine.machineName;
            newEvent.clusterName = MainWindow.clusterName;


            new_ent_name_tb.Text = "";
            new_ent_desc_tb.Text = "";
            // Trigger boxes are cleared with loadingTriggers raised, so the trigger handler does
            // not delete the triggers just saved.
            loadingTriggers = true;
            time_event_cb.IsChecked = false;
            call_event_cb.IsChecked = false;
            signal_event_cb.IsChecked = false;
            change_event_cb.IsChecked = false;
            loadingTriggers = false;

            new_ent_name_tb.Visibility = Visibility.Hidden;
            new_ent_Name_l.Visibility = Visibility.Hidden;

            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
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
        /// Creates a state from the form and adds it to the states tree with the same decoration
        /// loadStates gives a stored state. The item is built here instead of reloading the whole
        /// tree. For that reason, its start and end colours come from the sourceMachineStartState
        /// and sourceMachineEndState fields rather than from the machine.
        /// </summary>
        private void define_state_b_Click(object sender, RoutedEventArgs e)
        {

            string stateNAme = new_ent_name_tb.Text;

            stateNAme = stateNAme.Trim();
            stateNAme = stateNAme.TrimEnd('\n');
            stateNAme = stateNAme.TrimEnd('\r');
            if (stateNAme.Count() == 0)
            {

                MessageBoxResult command =
                 MessageBox.Show(this, "NULL state name...", "error",
                   MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The name check against existing states runs only when isStateUpdate is not set.
            if (!isStateUpdate)
            {
                if (existingState(stateNAme))
                {
                    MessageBoxResult command =
                      MessageBox.Show(this, stateNAme + " state already exist...", "Conflict",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            // newState is created lazily with the cluster. Its name, machine name, description and
            // callable flag are then set on every define.
            if (newState == null)
            {
                newState = new State();
                newState.clusterName = MainWindow.clusterName;
            }
            newState.name = stateNAme;
            newState.machineName = source_agent.assignedMachine.machineName;
            string new_state_dps = new_ent_desc_tb.Text;
            newState.description = new_state_dps;

            // IsChecked is a nullable bool, so only an actual tick makes the state callable; an
            // unset box counts as false.
            if (isCallableState_cb.IsChecked == true)
            {
                newState.isCallable = true;
            }
            else
            {
                newState.isCallable = false;
            }
            MisUseAnObjectsDB.addStateDB(newState, MainWindow.clusterName);

            TreeViewItem two = new TreeViewItem();
            two.Tag = newState.name;
            two.Header = newState.name;
            two.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));

            // A state whose name matches both fields gets the start colour, because the end test
            // sits in the else branch.
            if (newState.name.Equals(sourceMachineStartState))
            {
                two.Foreground = Brushes.DarkSeaGreen;
            }
            else if (newState.name.Equals(sourceMachineEndState))
            {
                two.Foreground = Brushes.DarkRed;
            }

            // Order matters here: OrangeRed for a misuse point is applied first, and Green for
            // stored mitigation references overrides it. Example: a misuse point with two stored
            // references shows green, while one with none shows orange-red.
            if (newState.isMisusePoint)
            {
                two.Background = Brushes.OrangeRed;
            }
            // The reference set is read once and used both for the background and for the check
            // mark on the references menu item.
            MitigationReferences misuse_references_db = MisUseAnObjectsDB.loadStateMitigationReferencesDB(newState.name, this.source_agent.assignedMachine.machineName, MainWindow.clusterName);
            if (!misuse_references_db.isEmpty)
            {
                two.Background = Brushes.Green;
            }

            TreeViewItem aNewTreeViewItem = new TreeViewItem();
            aNewTreeViewItem.Header = "New.. (action)";
            aNewTreeViewItem.FontStyle = FontStyles.Italic;
            aNewTreeViewItem.Foreground = Brushes.Blue;
            // The tag follows the action,state comma layout, with "new" in the action slot and the
            // owning state's name after the comma.
            aNewTreeViewItem.Tag = "new," + newState.name;
            aNewTreeViewItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
            two.Items.Add(aNewTreeViewItem);
            two.IsExpanded = true;
            // The start and end items react to Click, while the misuse-point and references items
            // are checkable and react to both Checked and Unchecked.
            ContextMenu cm = new ContextMenu();
            cm.Height = 110;
            cm.Width = 150;
            MenuItem mi = new MenuItem();
            mi.Header = "start state";
            mi.Tag = newState.name;
            mi.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(start_state_clicked));
            mi.HorizontalAlignment = HorizontalAlignment.Left;
            mi.HorizontalContentAlignment = HorizontalAlignment.Right;
            mi.FontSize = 10;
            mi.Foreground = Brushes.DarkSeaGreen;
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            // Relative pack URI for an image resource inside the PMisuseAn assembly; the
            // stop-state icon below is loaded the same way.
            Uri uri = new Uri("/PMisuseAn;component/images/startstate.gif", UriKind.RelativeOrAbsolute);
            bi3.UriSource = uri;
            bi3.EndInit();
            Image img = new Image();
            img.Source = bi3;
            mi.Icon = img;
            MenuItem mi1 = new MenuItem();
            mi1.Header = "end state";
            mi1.Tag = newState.name;
            mi1.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(end_state_clicked));
            mi1.HorizontalAlignment = HorizontalAlignment.Left;
            mi1.HorizontalContentAlignment = HorizontalAlignment.Right;
            mi1.FontSize = 10;
            mi1.Foreground = Brushes.DarkRed;
            BitmapImage bi4 = new BitmapImage();
            bi4.BeginInit();
            Uri uri1 = new Uri("/PMisuseAn;component/images/stopstate.gif", UriKind.RelativeOrAbsolute);
            bi4.UriSource = uri1;
            bi4.EndInit();
            Image img1 = new Image();
            img1.Source = bi4;
            mi1.Icon = img1;
            MenuItem mi2 = new MenuItem();
            mi2.Header = "misuse point";
            mi2.Tag = newState.name;
            // The check is set before the handlers are attached, so building this menu does not
            // write a misuse point to the store.
            if (newState.isMisusePoint)
            {
                mi2.IsChecked = true;
            }
            mi2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
            mi2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
            mi2.HorizontalAlignment = HorizontalAlignment.Left;
            mi2.HorizontalContentAlignment = HorizontalAlignment.Right;
            mi2.FontSize = 10;
            mi2.IsCheckable = true;

            MenuItem mi2a = new MenuItem();
            mi2a.Header = "Mitigation references";
            mi2a.Tag = newState.name;
            if (!newState.isMisusePoint)
            {
                mi2a.IsEnabled = false;
            }
            // A tick here means references are already stored; like the misuse-point item, it is
            // set before its handlers attach.
            if (!misuse_references_db.isEmpty)
            {
                mi2a.IsChecked = true;
            }

            mi2a.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
            mi2a.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
            mi2a.HorizontalAlignment = HorizontalAlignment.Left;
            mi2a.HorizontalContentAlignment = HorizontalAlignment.Right;
            mi2a.FontSize = 10;
            mi2a.IsCheckable = true;
            cm.Items.Add(mi);
            cm.Items.Add(mi1);
            cm.Items.Add(mi2);
            cm.Items.Add(mi2a);
            two.ContextMenu = cm;
            states.Items.Add(two);
            // A fresh State replaces the saved one, so the next define starts from an empty object
            // rather than from the one just stored.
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
            // The graph is redrawn so that it includes the newly defined state.
            genStateMachineGraph(source_agent.agentName);
        }

        /// <summary>
        /// Rebuilds the state tree from the agent's machine as stored, so that start and end
        /// colours, misuse points and mitigation references follow what was last saved.
        /// </summary>
        void loadStates()
        {
            // The machine is read back from the store and replaces assignedMachine, so its states,
            // start and end reflect what the click handlers have just written.
            source_agent.assignedMachine = MisUseAnObjectsDB.loadStateMachineDB(source_agent.assignedMachine.machineName, MainWindow.clusterName);
            // allExistingStates is repointed at the reloaded machine's state list.
            allExistingStates = source_agent.assignedMachine.states;
            loadStates(source_agent.assignedMachine);
        }

        /// <summary>
        /// Rebuilds the state tree from the given machine, start and end taken from it. Each state
        /// gets a child per action and its own context menu. The first child of the tree and of
        /// each state is always the italic "New.." entry.
        /// </summary>
        void loadStates(StateMachine machine)
        {
            // Clearing first means every call rebuilds the tree in full, and the items removed
            // take their handlers and context menus with them.
            states.Items.Clear();
            // Only the names of the start and end states are kept, and tree items are matched
            // against them by string equality below.
            string startState = "";
            if (machine.startState != null)
                startState = machine.startState.name;
            string endState = "";
            if (machine.endState != null)
                endState = machine.endState.name;
            TreeViewItem newState = new TreeViewItem();
            newState.Header = "New..     ";
            // The top entry uses the same selection handler as real states, but its Tag is empty
            // instead of holding a state name.
            newState.Tag = "";
            newState.FontStyle = FontStyles.Italic;
            newState.Foreground = Brushes.Blue;
            newState.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
            states.Items.Add(newState);
            foreach (State state in machine.states)
            {
                TreeViewItem state_item = new TreeViewItem();
                state_item.Header = state.name;
                state_item.Tag = state.name;
                state_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
                // A state that is both start and end shows the start colour, since the end test
                // runs only when the start test fails.
                if (state.name.Equals(startState))
                    state_item.Foreground = Brushes.DarkSeaGreen;
                else if (state.name.Equals(endState))
                    state_item.Foreground = Brushes.DarkRed;
                if (state.isMisusePoint)
                    state_item.Background = Brushes.OrangeRed;
                // The store is read once per state here and once per action below, so a machine
                // with 5 states of 3 actions each makes 20 reference reads on every rebuild.
                MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name, machine.machineName, MainWindow.clusterName);
                if (!refs.isEmpty)
                    state_item.Background = Brushes.Green;
                TreeViewItem new_action = new TreeViewItem();
                new_action.Header = "New.. (action)";
                new_action.FontStyle = FontStyles.Italic;
                new_action.Foreground = Brushes.Blue;
                new_action.Tag = "new," + state.name;
                new_action.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                state_item.Items.Add(new_action);
                foreach (behaviour.model.Action action in state.actions)
                {
                    TreeViewItem action_item = new TreeViewItem();
                    action_item.Header = action.name;
                    // Tag layout "action,state" is what the action handlers split on.
                    action_item.Tag = action.name + "," + state.name;
                    action_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                    if (action.isMisusePoint)
                        action_item.Background = Brushes.OrangeRed;
                    MitigationReferences references = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name, state.name, machine.machineName, MainWindow.clusterName);
                    if (!references.isEmpty)
                        action_item.Background = Brushes.Green;
                    ContextMenu menu = new ContextMenu();
                    menu.Height = 60;
                    menu.Width = 150;
                    MenuItem menu1 = new MenuItem();
                    menu1.Header = "misuse point";
                    menu1.Tag = action.name + "," + state.name;
                    // Checked before the handlers are attached, so building the tree saves nothing.
                    if (action.isMisusePoint)
                        menu1.IsChecked = true;
                    menu1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                    menu1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                    menu1.HorizontalAlignment = HorizontalAlignment.Left;
                    menu1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    menu1.FontSize = 10;
                    menu1.IsCheckable = true;
                    MenuItem menu2 = new MenuItem();
                    menu2.Header = "Mitigation references";
                    menu2.Tag = action.name + "," + state.name;
                    // References can be edited only once the action is a misuse point.
                    if (!action.isMisusePoint)
                        menu2.IsEnabled = false;
                    if (!references.isEmpty)
                        menu2.IsChecked = true;
                    menu2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                    menu2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                    menu2.HorizontalAlignment = HorizontalAlignment.Left;
                    menu2.HorizontalContentAlignment = HorizontalAlignment.Right;
                    menu2.FontSize = 10;
                    menu2.IsCheckable = true;
                    menu.Items.Add(menu1);
                    menu.Items.Add(menu2);
                    action_item.ContextMenu = menu;
                    state_item.Items.Add(action_item);
                    // Expansion is set inside the action loop, so a state with no actions stays
                    // collapsed.
                    state_item.IsExpanded = true;
                }
                // This four-item state menu repeats the one built in define_state_b_Click, so a
                // change to either one has to be made in both places.
                ContextMenu menu_ = new ContextMenu();
                menu_.Height = 110;
                menu_.Width = 150;
                MenuItem startmenuitem = new MenuItem();
                startmenuitem.Header = "start state";
                startmenuitem.Tag = state.name;
                // Start and end use Click rather than Checked, so choosing the current start state
                // again simply stores the machine again.
                startmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(start_state_clicked));
                startmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                startmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                startmenuitem.FontSize = 10;
                startmenuitem.Foreground = Brushes.DarkSeaGreen;
                BitmapImage logo1 = new BitmapImage();
                logo1.BeginInit();
                logo1.UriSource = new Uri("/PMisuseAn;component/images/startstate.gif", UriKind.RelativeOrAbsolute);
                logo1.EndInit();
                Image image1 = new Image();
                image1.Source = logo1;
                startmenuitem.Icon = image1;
                MenuItem endmenuitem = new MenuItem();
                endmenuitem.Header = "end state";
                endmenuitem.Tag = state.name;
                endmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(end_state_clicked));
                endmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                endmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                endmenuitem.FontSize = 10;
                endmenuitem.Foreground = Brushes.DarkRed;
                BitmapImage logo2 = new BitmapImage();
                logo2.BeginInit();
                logo2.UriSource = new Uri("/PMisuseAn;component/images/stopstate.gif", UriKind.RelativeOrAbsolute);
                logo2.EndInit();
                Image image2 = new Image();
                image2.Source = logo2;
                endmenuitem.Icon = image2;
                MenuItem menuitem1 = new MenuItem();
                menuitem1.Header = "misuse point";
                menuitem1.Tag = state.name;
                if (state.isMisusePoint)
                    menuitem1.IsChecked = true;
                menuitem1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                menuitem1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                menuitem1.HorizontalAlignment = HorizontalAlignment.Left;
                menuitem1.HorizontalContentAlignment = HorizontalAlignment.Right;
                menuitem1.FontSize = 10;
                menuitem1.IsCheckable = true;
                MenuItem menuitem2 = new MenuItem();
                menuitem2.Header = "Mitigation references";
                menuitem2.Tag = state.name;
                if (!state.isMisusePoint)
                    menuitem2.IsEnabled = false;
                if (!refs.isEmpty)
                    menuitem2.IsChecked = true;
                menuitem2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                menuitem2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                menuitem2.HorizontalAlignment = HorizontalAlignment.Left;
                menuitem2.HorizontalContentAlignment = HorizontalAlignment.Right;
                menuitem2.FontSize = 10;
                menuitem2.IsCheckable = true;
                menu_.Items.Add(startmenuitem);
                menu_.Items.Add(endmenuitem);
                menu_.Items.Add(menuitem1);
                menu_.Items.Add(menuitem2);
                state_item.ContextMenu = menu_;
                states.Items.Add(state_item);
            }
        }

        /// <summary>
        /// Makes the state named in the menu item's Tag the machine's start state, looked up with
        /// getStateX. Because the tree is rebuilt afterwards, the start colour moves to the chosen
        /// state and away from the previous one.
        /// </summary>
        private void start_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                // The whole machine is saved with its new start state; loadStates reads it back.
                source_agent.assignedMachine.startState = source_agent.assignedMachine.getStateX(tag);
                MisUseAnObjectsDB.addStateMachineDB(source_agent.assignedMachine, MainWindow.clusterName);
                loadStates();
                genStateMachineGraph(source_agent.agentName);
            }
        }

        /// <summary>
        /// Same flow as the start-state handler, but for the end state; the rebuilt tree shows the
        /// new end state in dark red unless it is also the start state.
        /// </summary>
        private void end_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                source_agent.assignedMachine.endState = source_agent.assignedMachine.getStateX(tag);
                MisUseAnObjectsDB.addStateMachineDB(source_agent.assignedMachine, MainWindow.clusterName);
                loadStates();
                genStateMachineGraph(source_agent.agentName);
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked on a state's misuse-point item. IsChecked already
        /// holds the new value when the event arrives, so it decides whether the mark is added or
        /// removed in the store. The tree is then rebuilt from the store, so the background and the
        /// enabled state of the references item follow the saved mark.
        /// </summary>
        private void misuse_point_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateMisusePointDB(tag, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                else
                    MisUseAnObjectsDB.removeStateMisusePointDB(tag, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                loadStates();
                genStateMachineGraph(source_agent.agentName);
            }
        }

        /// <summary>
        /// Opens the reference editor for one state; the tag is the state name and the dialog's
        /// caption. After it closes the references are written back whole.
        /// </summary>
        private void mitigation_references_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(tag, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // ShowDialog blocks until the editor closes, and its result is not read, so the
                // reference set is stored again however the dialog was closed.
                new MitigationReferenceWindow(refs, source_agent.assignedMachine.machineName, tag) { Owner = (Window)Parent }.ShowDialog();
                MisUseAnObjectsDB.addStateMitigationReferencesDB(tag, refs, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                // Rebuilding the tree also resets this item's tick, which is recomputed from
                // whether references are stored rather than from the click that opened the dialog.
                loadStates();
                // The transition list and the graph are refreshed as well, after the states tree.
                loadTransitions();
                genStateMachineGraph(source_agent.agentName);
            }
        }
    }
}
