/*
 * Code-behind for a WPF window that edits one agent's state machine through a tree of events,
 * states, state actions and transitions. Selecting a tree item runs a Selected handler, which sets
 * a selection flag. The handler then either creates a fresh Event, State, Action or Transition
 * stamped with the machine and cluster names, or loads the existing one named by the item's Tag.
 * It then shows only the editor controls that belong to that kind of item and hides the rest.
 * TreeViewItem.Selected is a bubbling routed event, so handlers on enclosing items run after the
 * inner one. The shared flags let those outer handlers see that an inner item was the real
 * selection and leave the editor alone. Events are looked up in MisUseAnObjectsDB, while states,
 * actions and transitions are looked up through machine_.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Msagl.Drawing;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Microsoft.Msagl.GraphViewerGdi;
using System.Windows.Forms.Integration;
using Action = PMisuseAn.behaviour.model.Action;

namespace PMisuseAn
{
    /// <summary>
    ///             It defines a window which allows one to add / refine a state machine of an agent. 
    ///             The window comes with different options to do this. Broad functionalities are as follows:
    ///              
    ///             + Allows defining events
    ///             + Allows defining states
    ///             + Allows defining state actions
    ///             + Allows defining transitions: start, end, assoc_event & condition
    ///             + Their corresponding view on the window.
    ///             + Their updation
    /// </summary>
    public partial class AddStateMachineWindow : Window
    {
        /// <summary>
        ///              Bunch of Flags are Defined as follows.
        ///                     isEventUpdate           = when event is being updated, makes this true;
        ///                     isStateUpdate           = when a state is being updated, makes this true;
        ///                     isStateActionUpdate     = when action is being updated, makes this true;
        ///                     loadingTriggers         = when trigger are being loaded, makes this true;
        ///                     isStateActionSelection  = user has selected a state action event form tree comp;
        ///                     isEventSelection        = user has selected an existing event form tree comp;
        ///                     isTransitionSelection   = user has selected an existing transition form tree comp;
        ///                     isStateSelection        = user has selected an existing state form tree comp;
        ///                     isStateRootSelection    = user has selected root of tree to select a state;
        ///                     isEventRootSelection    = user has selected root of tree to select an event;
        ///                     isTransitionRootSelection = user has selected root of tree to select an transition;
        /// </summary>
        private bool isEventUpdate = false;
        /// <summary>
        /// Like isEventUpdate, these update flags become true only when the selected tag matched an
        /// existing item and that item was found; they are set back to false when a "New" item is
        /// chosen.
        /// </summary>
        private bool isStateUpdate = false;
        private bool isStateActionUpdate = false;
        /// <summary>
        /// True only while the trigger checkboxes are being set from code in
        /// event_TreeViewItem_Selected, which marks those changes as not made by the user.
        /// </summary>
        private bool loadingTriggers = false;
        /// <summary>
        /// The selection flags pass information up the bubbling Selected event: an inner handler
        /// raises its flag, and state_machine_root_TreeViewItem_Selected, which runs later for the
        /// same click, clears all of them. It resets the editor panel only when none was raised.
        /// </summary>
        private bool isStateActionSelection = false;
        private bool isStateSelection = false;
        private bool isEventSelection = false;
        private bool isTransitionSelection = false;
        private bool isTransitionRootSelection = false;
        private bool isStateRootSelection = false;
        private bool isEventRootSelection = false;

        /// <summary>
        /// MSAGL's WinForms graph viewer, created with the window; being a WinForms control, it can
        /// only appear inside WPF through a WindowsFormsHost.
        /// </summary>
        private Microsoft.Msagl.GraphViewerGdi.GViewer viewer = new Microsoft.Msagl.GraphViewerGdi.GViewer();

        /// <summary>
        /// Context passed in by whichever constructor created the window, kept for the window's
        /// lifetime.
        /// </summary>
        private ContextInterface ci_;
        private String machineName_;
        /// <summary>
        /// State name taken from the second comma-separated field of the last selected action
        /// item's tag.
        /// </summary>
        private String stateName_;
        /// <summary>
        /// The machine being edited. It is either passed in by the caller or built empty by the
        /// name-only constructor. State, action and transition lookups all go through it.
        /// </summary>
        private StateMachine machine_;
        private String startState;
        private String endState;
        /// <summary>
        /// The item currently loaded in the editor. Each selection handler replaces it, either with
        /// a fresh object carrying machineName_ and MainWindow.clusterName or with the object found
        /// for the selected tag.
        /// </summary>
        private Event newEvent;
        private State newState;
        private Transition newStateTransition;
        private Action newAction;

        /// <summary>
        /// Refreshed from machine_.events whenever the event tree is rebuilt or a new event is
        /// started; the state list is refreshed the same way when a new state is started.
        /// </summary>
        private List<Event> allExisitngEvents;
        private List<State> allExistingStates;
        private List<Transition> allExistingStateTransitions;
        private List<Action> allExistingStateActions;

        private List<Attribute> agentAttributes;
        private List<Attribute> environmentalAttributes;

        /// <summary>
        /// The state item that the most recent selection passed through. Because Selected bubbles,
        /// it is set even when the actual click landed on an action beneath that state.
        /// </summary>
        private System.Windows.Controls.TreeViewItem stateActionSelected_tv;

        private Microsoft.Msagl.Drawing.Graph glee_fsm_graph;

        private CheckBox donillcb;
        private List<Policy> policy_statements;

        // Glee parameters
        private bool f_empty_p = false;
        private bool f_cont_p = false;


        /// <summary>
        /// Opens the editor for an existing machine: the tree sections are filled from it and its
        /// graph is drawn.
        /// </summary>
        public AddStateMachineWindow(ContextInterface ci, StateMachine machine)
        {
            InitializeComponent();
            // Places the window near the top-left corner of the screen, in device-independent
            // units.
            Left = 20;
            Top = 25;

            ci_ = ci;
            machine_ = machine;
            machineName_ = machine.machineName;
            // The tree root shows the machine's name.
            state_machine_root.Header = machineName_;

            // Events, states and transitions are loaded in this order into their tree sections
            // before any editor control is touched.
            loadEvents(machine);
            loadStates(machine);
            loadTransitions(machine);

            // Both attribute lists start empty for every new window.
            agentAttributes = new List<Attribute>();
            environmentalAttributes = new List<Attribute>();

            // Every editor control starts hidden, so nothing is editable until a tree item is
            // selected.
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
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;

            // The two "callable" checkboxes appear only later, for states and for transitions
            // respectively.
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;

            // This is to display state machine graph
            genStateMachineGraph();
        }

        /// <summary>
        /// Opens the editor for a new machine known only by name, so there is nothing to draw yet.
        /// </summary>
        public AddStateMachineWindow(ContextInterface ci, String machineName)
        {
            InitializeComponent();
            Left = 20;
            Top = 25;

            ci_ = ci;
            machineName_ = machineName;
            // A fresh StateMachine is created and named here. The parameterless loaders below read
            // machine_ (loadEvents uses machine_.events), so it must be assigned before they run.
            machine_ = new StateMachine();
            machine_.machineName = machineName_;
            state_machine_root.Header = machineName_;

            loadEvents();
            loadStates();
            loadTransitions();

            // As in the other constructor, the attribute lists start empty.
            agentAttributes = new List<Attribute>();
            environmentalAttributes = new List<Attribute>();

            // The same set of controls is hidden here as in the other constructor.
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
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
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
        /// Runs last for any selection in the tree, because every child item's Selected event
        /// bubbles up to the machine root.
        /// </summary>
        private void state_machine_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem selected_tvi = (TreeViewItem)sender;
            String tag = (String)selected_tvi.Tag;
            // No flag is raised only when the root item itself was selected. Any raised flag means
            // an inner handler has already configured the editor.
            if (!isStateActionSelection && !isStateSelection && !isTransitionSelection && !isEventSelection && !isEventRootSelection && !isStateRootSelection && !isTransitionRootSelection)
            {
                // Clicking the machine's own root item (tag "root") hides the whole editor panel.
                if (tag.Equals("root"))
                {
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
            }
            else
            {
                // Every flag is cleared here so that the next click starts from a clean state. If
                // they were left raised, the following root selection would be mistaken for a
                // bubbled one.
                isStateActionSelection = false;
                isStateSelection = false;
                isEventSelection = false;
                isTransitionSelection = false;
                isTransitionRootSelection = false;
                isStateRootSelection = false;
                isEventRootSelection = false;
            }
        }

        /// <summary>
        /// The section roots only raise their flag; when the event bubbles to the machine root, the
        /// editor is kept as it is and the flags are cleared.
        /// </summary>
        private void events_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isEventRootSelection = true;
        }

        private void states_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isStateRootSelection = true;
        }

        private void transitions_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isTransitionRootSelection = true;
        }

        /// <summary>
        /// Loads either a blank event or a stored one into the editor and shows the event panel,
        /// including the name, description, properties and operational-attribute groups.
        /// </summary>
        private void event_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // This function handles events selected in the tree.
            isEventSelection = true;
            TreeViewItem selected_tvi = (TreeViewItem)sender;
            String eventName = (String)selected_tvi.Tag;
            // The "New.." item built by loadEvents carries an empty tag, while existing events
            // carry their names.
            if (eventName.Equals(""))
            {
                isEventUpdate = false;
                // The event list is re-read from the machine before a new event is started.
                allExisitngEvents = machine_.events;
                newEvent = new Event();
                newEvent.machineName = machineName_;
                // MainWindow.clusterName is a static value shared across windows, so the new event
                // belongs to whatever cluster is current there.
                newEvent.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;
                new_ent_desc_tb.Text = "";

                // Fills the operational-attribute controls for a blank event, whereas the
                // existing-event path reloads them from the event's own attribute list.
                loadAttributesToEventOperationalAttributes();

                // All four trigger boxes are cleared inside the loadingTriggers window so that
                // these changes are marked as programmatic.
                loadingTriggers = true;
                time_event_cb.IsChecked = false;
                call_event_cb.IsChecked = false;
                signal_event_cb.IsChecked = false;
                change_event_cb.IsChecked = false;
                loadingTriggers = false;

                apply_new_event_b.Visibility = Visibility.Visible;
                update_event_b.Visibility = Visibility.Hidden;
                delete_event_b.Visibility = Visibility.Hidden;
            }
            else
            {
                // Existing events are read from MisUseAnObjectsDB by name, machine and cluster
                // rather than from machine_.events. When null comes back, the fields and
                // isEventUpdate keep their previous values.
                newEvent = MisUseAnObjectsDB.loadEventDB(eventName, machineName_, MainWindow.clusterName);

                if (newEvent != null)
                {
                    isEventUpdate = true;
                    new_ent_name_tb.Text = newEvent.name;
                    // The name becomes read-only because it is part of the key used in the lookup
                    // above.
                    new_ent_name_tb.IsReadOnly = true;
                    new_ent_desc_tb.Text = newEvent.description;
                    reloadAttributesToEventOperationalAttributes(newEvent.operationalAttributes_);

                    // Any type other than "request" selects the response radio button.
                    if (newEvent.type.Equals("request"))
                    {
                        request_event_rb.IsChecked = true;
                    }
                    else
                    {
                        response_event_rb.IsChecked = true;
                    }

                    loadingTriggers = true;
                    time_event_cb.IsChecked = false;
                    call_event_cb.IsChecked = false;
                    signal_event_cb.IsChecked = false;
                    change_event_cb.IsChecked = false;

                    // Each known trigger string ticks its box, and unknown strings are ignored.
                    // For example, triggers {"call", "change"} leave only call_event_cb and
                    // change_event_cb checked.
                    foreach (String trigger in newEvent.triggers)
                    {
                        if (trigger.Equals("timed"))
                        {
                            time_event_cb.IsChecked = true;
                        }
                        else if (trigger.Equals("call"))
                        {
                            call_event_cb.IsChecked = true;
                        }
                        else if (trigger.Equals("signal"))
                        {
                            signal_event_cb.IsChecked = true;
                        }
                        else if (trigger.Equals("change"))
                        {
                            change_event_cb.IsChecked = true;
                        }
                    }
                    loadingTriggers = false;
                    apply_new_event_b.Visibility = Visibility.Hidden;
                    update_event_b.Visibility = Visibility.Visible;
                    delete_event_b.Visibility = Visibility.Visible;
                }
            }

            // Both branches end by showing the event editor and hiding the state, action and
            // transition controls.
            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
            new_ent_desc_tb.Visibility = Visibility.Visible;
            new_event_ppties_gb.Visibility = Visibility.Visible;
            desc_l.Visibility = Visibility.Visible;
            define_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Visible;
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
        /// Configures the transition editor: the start-state, end-state and event combo boxes, the
        /// policy group and the callable checkbox.
        /// </summary>
        private void transition_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // This function handles transitions selection.
            isTransitionSelection = true;
            TreeViewItem selected_tvi = (TreeViewItem)sender;
            String tag = (String)selected_tvi.Tag;
            // The combo boxes are refreshed before their Text is set in either branch below.
            reloadEntsInComboBox();
            // "new" marks the "New" transition item. Every other tag packs the transition's
            // identity into comma-separated fields.
            if (tag.Equals("new"))
            {
                newStateTransition = new Transition();
                newStateTransition.machineName = machineName_;
                newStateTransition.clusterName = MainWindow.clusterName;
                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;
                start_state_cb.Text = "";
                start_state_cb.IsEnabled = true;
                end_state_cb.Text = "";
                end_state_cb.IsEnabled = true;
                associated_event_cb.Text = "";
                associated_event_cb.IsEnabled = true;

                // A blank transition gets a freshly built policy statement list.
                loadStateTransitionsPolicyStatementList(newStateTransition);

                apply_new_state_transition_b.Visibility = Visibility.Visible;
                update_new_state_transition_b.Visibility = Visibility.Hidden;
                delete_state_transition_b.Visibility = Visibility.Hidden;
            }
            else
            {
                // The fields are name, a second name, start state, end state and event. For
                // example, "t1,x,Idle,Busy,go" yields tName "t1", startStName "Idle", endStName
                // "Busy" and evtName "go".
                String[] tag_val = tag.Split(',');
                String tName = tag_val[0];
                String sName = tag_val[1];
                String startStName = tag_val[2];
                String endStName = tag_val[3];
                String evtName = tag_val[4];
                // The lookup uses name, start, end and event together, so two transitions with the
                // same name but different endpoints stay distinct.
                newStateTransition = machine_.getStateTransition(tName, startStName, endStName, evtName);

                new_ent_name_tb.Text = tName;
                // Name and combo boxes are locked for an existing transition because together they
                // form its lookup key.
                new_ent_name_tb.IsReadOnly = true;
                start_state_cb.Text = startStName;
                start_state_cb.IsEnabled = false;
                end_state_cb.Text = endStName;
                end_state_cb.IsEnabled = false;
                associated_event_cb.Text = evtName;
                associated_event_cb.IsEnabled = false;

                // When the lookup returns null, the checkbox is simply cleared.
                if (newStateTransition != null && newStateTransition.isCallable == true)
                {
                    isCallableTransition_cb.IsChecked = true;
                }
                else
                {
                    isCallableTransition_cb.IsChecked = false;
                }
                // Policies are reloaded only for a transition that has a policy ID list.
                if (newStateTransition != null && newStateTransition.policyIDs != null)
                    reloadStateTransitionsPolicyStatementList(newStateTransition);
                apply_new_state_transition_b.Visibility = Visibility.Hidden;
                update_new_state_transition_b.Visibility = Visibility.Visible;
                delete_state_transition_b.Visibility = Visibility.Visible;
            }

            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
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
            // Only the transition controls are shown, and the description box stays hidden for
            // transitions.
            transitionPolicies_gb.Visibility = Visibility.Visible;
            start_state_l.Visibility = Visibility.Visible;
            start_state_cb.Visibility = Visibility.Visible;
            ass_event_l.Visibility = Visibility.Visible;
            associated_event_cb.Visibility = Visibility.Visible;

            end_state_l.Visibility = Visibility.Visible;
            end_state_cb.Visibility = Visibility.Visible;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Handles an action item inside a state, whose tag has the form "actionName,stateName" or
        /// "new,stateName".
        /// </summary>
        private void state_action_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // This function handles the state action PreAtion, Action etc.
            isStateActionSelection = true;
            TreeViewItem selected_tvi = (TreeViewItem)sender;
            String tag = (String)selected_tvi.Tag;
            // For example, "a1,Idle" selects action "a1" of state "Idle", and "new,Idle" starts a
            // fresh action for "Idle".
            String[] tag_states = tag.Split(',');
            String actName = tag_states[0];
            String stName = tag_states[1];
            // The state name is kept in stateName_ whether the action is new or existing.
            stateName_ = stName;

            // The literal "new" in the first field picks the blank-action path.
            if (actName.Equals("new"))
            {
                isStateActionUpdate = false;
                newAction = new Action();
                // A new action gets the operational-attribute controls filled for a blank entry,
                // then it is tied to the machine, state and cluster.
                loadAttributesToStateActionOperationalAttributes();
                newAction.machineName = machineName_;
                newAction.stateName = stName;
                newAction.clusterName = MainWindow.clusterName;
                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;
                new_ent_desc_tb.Text = "";
                state_action_apply_b.Visibility = Visibility.Visible;
                state_action_update_b.Visibility = Visibility.Hidden;
                state_action_delete_b.Visibility = Visibility.Hidden;
            }
            else
            {
                isStateActionUpdate = true;
                // Existing actions are found through machine_ by action and state name. When
                // nothing is found, the editor fields keep their old contents.
                newAction = machine_.getStateAction(actName, stName);
                if (newAction != null)
                {
                    reloadAttributesToStateActionOperationalAttributes(newAction.operationalAttributes_);
                    new_ent_name_tb.Text = newAction.name;
                    new_ent_name_tb.IsReadOnly = true;
                    new_ent_desc_tb.Text = newAction.description;
                    state_action_apply_b.Visibility = Visibility.Hidden;
                    state_action_update_b.Visibility = Visibility.Visible;
                    state_action_delete_b.Visibility = Visibility.Visible;
                }
            }

            // The action editor reuses the name and description boxes and the
            // operational-attribute group.
            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Visible;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Visible;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            operational_atts_gb.Visibility = Visibility.Visible;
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
        /// Handles state items, and also runs second when a click on an action item bubbles up to
        /// its enclosing state.
        /// </summary>
        private void state_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // This function handles State Selections from the List.
            TreeViewItem selected_tvi = (TreeViewItem)sender;
            // The enclosing state item is recorded before the flag test, so it is updated even for
            // action clicks.
            stateActionSelected_tv = selected_tvi;
            isStateSelection = true;
            // When an action handler has already run for this click, the state editor is not
            // loaded; the action flag is cleared instead. isStateSelection, set just above, still
            // tells the root handler to keep the panel.
            if (!isStateActionSelection)
            {
                // isStateActionSelection flag is false if one selects a state
                String stateName = (String)selected_tvi.Tag;
                // An empty tag marks the "New" state entry.
                if (stateName.Equals(""))
                {
                    // State is being defined as New!
                    isStateUpdate = false;
                    allExistingStates = machine_.states;
                    newState = new State();
                    newState.machineName = machineName_;
                    newState.clusterName = MainWindow.clusterName;
                    new_ent_name_tb.Text = "";
                    new_ent_name_tb.IsReadOnly = false;
                    new_ent_desc_tb.Text = "";
                    define_state_b.Visibility = Visibility.Visible;
                    delete_state_b.Visibility = Visibility.Hidden;
                    update_state_b.Visibility = Visibility.Hidden;
                }
                else
                {
                    // This means it is to display an existing state
                    newState = machine_.getStateX(stateName);
                    // When getStateX finds nothing, the fields keep their previous values and
                    // isStateUpdate is not changed.
                    if (newState != null)
                    {
                        isStateUpdate = true;
                        new_ent_name_tb.Text = newState.name;
                        new_ent_name_tb.IsReadOnly = true;
                        new_ent_desc_tb.Text = newState.description;

                        // Only an explicit true ticks the box, so any other value leaves it
                        // cleared.
                        if (newState.isCallable == true)
                        {
                            isCallableState_cb.IsChecked = true;
                        }
                        else
                        {
                            isCallableState_cb.IsChecked = false;
                        }
                        define_state_b.Visibility = Visibility.Hidden;
                        delete_state_b.Visibility = Visibility.Visible;
                        update_state_b.Visibility = Visibility.Visible;
                    }
                }

                new_ent_name_tb.Visibility = Visibility.Visible;
                new_ent_Name_l.Visibility = Visibility.Visible;
                apply_new_event_b.Visibility = Visibility.Hidden;
                new_ent_desc_tb.Visibility = Visibility.Visible;
                new_event_ppties_gb.Visibility = Visibility.Hidden;
                desc_l.Visibility = Visibility.Visible;
                update_event_b.Visibility = Visibility.Hidden;
                delete_event_b.Visibility = Visibility.Hidden;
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
                // The state editor shows the name, description and callable checkbox, and no
                // attribute or transition controls.
                isCallableState_cb.Visibility = Visibility.Visible;
                isCallableTransition_cb.Visibility = Visibility.Hidden;
            }
            else
            {
                // Consumes the action handler's flag so that the next direct click on this state
                // loads the state editor.
                isStateActionSelection = false;
            }
        }


        /// <summary>
        /// Rebuilds the event section of the tree: one "New.." entry first, followed by one entry
        /// per event in machine_.events.
        /// </summary>
        private void loadEvents()
        {
            // This function loads the events onto the tree.
            events.Items.Clear();
            // The "New.." entry is styled blue and italic to set it apart from real events.
            TreeViewItem newEventTVI = new TreeViewItem();
            newEventTVI.Header = "New..     ";
            // The empty tag is what event_TreeViewItem_Selected treats as "create a new event".
            newEventTVI.Tag = "";
            newEventTVI.FontStyle = FontStyles.Italic;
            newEventTVI.Foreground = Brushes.Blue;
            // Handlers are attached in code because these items are created at runtime rather than
            // declared in XAML.
            newEventTVI.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
            events.Items.Add(newEventTVI);

            // When the machine has no event list, only the "New.." entry is shown.
            allExisitngEvents = machine_.events;
            if (allExisitngEvents != null)
            {
                foreach (Event eventX in allExisitngEvents)
                {
                    if (!(events.Items.Contains(eventX.name)))
                    {
                        // Each event's item carries its name as both Header and Tag. The tag is
                        // the name that event_TreeViewItem_Selected passes to the database lookup.
                        TreeViewItem tvi = new TreeViewItem();
                        tvi.Header = eventX.name;
                        tvi.Tag = eventX.name;
                        tvi.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
                        events.Items.Add(tvi);

                    }
                }
            }
        }
    }
}
