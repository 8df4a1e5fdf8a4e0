/*
 * Dialog that either adds an agent to a group or shows an existing agent read-only. Opened with a
 * group, it fills the name, state machine and actor combo boxes from MisUseAnObjectsDB for
 * MainWindow.clusterName. Picking a known name loads that agent and locks its machine and actor,
 * while typing in the name box drops the loaded agent so the entry counts as new. The add button
 * reuses the loaded agent or builds one from the three fields, rejects duplicates, calls addMember
 * on the group and closes. Opened with an agent, every input and the add button are disabled and
 * only its current groups are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddAgentWindow.xaml
    /// </summary>
    public partial class AddAgentWindow : Window
    {
        /// <summary>
        /// Target group for the add; only the group constructor sets it.
        /// </summary>
        private Group group_;

        /// <summary>
        /// Agent shown or to be added: loaded when a known name is selected, built in
        /// add_agent_b_Click when still null, and reset to null whenever the name is typed.
        /// </summary>
        private Agent agent_;
        /// <summary>
        /// Existing agent names of the cluster; a new agent whose name is in this list is refused.
        /// </summary>
        private List<String> agentNames;
        private List<String> machines;
        private List<String> actors;

        //add new agent to the selected group
        public AddAgentWindow(Group group)
        {
            InitializeComponent();
            group_ = group;
            loadAllAgents_cb();
            loadAllMachines_cb();
            loadAllAgentTypes_cb();
        }

        //show existing agent
        public AddAgentWindow(Agent agent)
        {
            InitializeComponent();
            loadAllMachines_cb();
            loadAllAgentTypes_cb();
            agent_ = agent;
            agent_names_cb.Text = agent.agentName;
            agent_names_cb.IsEnabled = false;
            // Selecting by name works because these combo boxes hold the plain name strings loaded
            // above, so these lines must follow loadAllMachines_cb and loadAllAgentTypes_cb.
            state_machines_cb.SelectedItem = agent.assignedMachine.machineName;
            state_machines_cb.IsEnabled = false;
            actors_cb.SelectedItem = agent.actorType.name;
            actors_cb.IsEnabled = false;
            add_agent_b.IsEnabled = false;
            loadAgentCurrentGroups();
        }

        public void loadAllAgents_cb()
        {
            agentNames = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
            agent_names_cb.ItemsSource = agentNames;
        }

        public void loadAllMachines_cb()
        {
            machines = MisUseAnObjectsDB.loadAllmachines(MainWindow.clusterName);
            state_machines_cb.ItemsSource = machines;
        }

        public void loadAllAgentTypes_cb()
        {
            actors = MisUseAnObjectsDB.loadActorNames(MainWindow.clusterName);
            actors_cb.ItemsSource = actors;
        }

        public void loadAgentCurrentGroups()
        {
            // Cleared first so each call, one per name selection, does not stack groups from an
            // earlier agent.
            current_groups_lb.Items.Clear();
            foreach (String g in agent_.associatedGroups)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = g;
                current_groups_lb.Items.Add(item);
            }
        }

        private void agentName_cb_selection_changed(object sender, SelectionChangedEventArgs e)
        {
            // Prefer the chosen list entry; when nothing is selected, fall back to the text typed
            // into the editable combo box.
            String text = null;
            if (agent_names_cb.SelectedItem != null)
            {
                text = agent_names_cb.SelectedItem.ToString();
            }
            else
            {
                text = agent_names_cb.Text;
            }
                
            text = text.Trim();
            text = text.TrimEnd('\n');
            text = text.TrimEnd('\r');
            if (text != null && text.Count() > 0)
            {
                //if current group is already in the DB
                Boolean found = false;
                foreach (String s in GroupConfigWindow.groupNames)
                {
                    if (s.Equals(group_.groupName))
                    {
                        found = true;
                        break;
                    }
                }
                // For a group not yet stored, the agent is taken from the first of its own groups
                // that yields one; e.g. with groups G1 and G2 where only G2 returns an agent, it
                // is loaded from G2.
                if (!found)
                {
                    List<String> agentGroups = MisUseAnObjectsDB.loadAgentAssociatedGroups(text, MainWindow.clusterName);
                    foreach (String gp in agentGroups)
                    {
                        agent_ = MisUseAnObjectsDB.loadGroupAgentDB(text, gp, MainWindow.clusterName);
                        if (agent_ != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    agent_ = MisUseAnObjectsDB.loadGroupAgentDB(text, group_.groupName, MainWindow.clusterName);
                }
                
            }
            // A loaded agent dictates its machine and actor, so both combos show its values and
            // are locked; otherwise they are reopened for a new agent.
            if (agent_ != null)
            {
                loadAgentCurrentGroups();
                state_machines_cb.SelectedItem = agent_.assignedMachine.machineName;
                state_machines_cb.IsEnabled = false;
                actors_cb.SelectedItem = agent_.actorType.name;
                actors_cb.IsEnabled = false;
            }
            else
            {
                agent_ = null;
                current_groups_lb.Items.Clear();
                actors_cb.IsEnabled = true;
                state_machines_cb.IsEnabled = true;
            }
        }

        private void key_pressed_agentName_cb(object sender, KeyEventArgs e)
        {
            // Any keystroke in the name box discards the loaded agent, so an edited name is not
            // added with another agent's machine and actor.
            agent_ = null;
            current_groups_lb.Items.Clear();
            actors_cb.IsEnabled = true;
            state_machines_cb.IsEnabled = true;
        }

        private void add_agent_b_Click(object sender, RoutedEventArgs e)
        {
            if (agent_ == null)
            {
                String agentName = null;

                // Unlike the selection handler, typed text wins here; the selected item is used
                // only when the text is empty.
                agentName = agent_names_cb.Text;
                if ((agentName == null || agentName.Equals("")) && agent_names_cb.SelectedItem != null)
                {
                    agentName = agent_names_cb.SelectedItem.ToString();
                }
                if (agentName == null)
                {
                    agentName = "";
                }
                    
                
                agentName = agentName.Trim();
                agentName = agentName.TrimEnd('\n');
                agentName = agentName.TrimEnd('\r');
                // A new agent may not reuse an existing name; e.g. typing an existing name clears
                // agent_ through the key handler and ends here, so existing agents must be picked
                // from the list.
                foreach (String a in agentNames)
                {
                    if (agentName.Equals(a))
                    {
                        MessageBox.Show(agentName + " already exist.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                String machineName = null;
                if (state_machines_cb.SelectedItem != null)
                {
                    machineName = state_machines_cb.SelectedItem.ToString();
                }
                else
                {
                    machineName = state_machines_cb.Text;
                }

                String actor = null;
                if (actors_cb.SelectedItem != null)
                {
                    actor = actors_cb.SelectedItem.ToString();
                }
                else
                {
                    actor = actors_cb.Text;
                }

                // All three values are required; after the fallback above agentName can be empty
                // but not null.
                if (actor == null || actor.Equals("") || machineName == null || machineName.Equals("") || agentName == null || agentName.Equals(""))
                {
                    MessageBox.Show("Missing parameter", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                    
                agent_ = new Agent();
                agent_.clusterName = MainWindow.clusterName;
                agent_.agentName = agentName;
                StateMachine stm = MisUseAnObjectsDB.loadStateMachineDB(machineName, MainWindow.clusterName);
                Actor actr = MisUseAnObjectsDB.loadActor(actor, MainWindow.clusterName);
                agent_.actorType = actr;
                agent_.assignedMachine = stm;
            }

            // Reached for new and loaded agents alike; membership is compared by name, so the same
            // name is never added twice to one group.
            foreach (Agent a in group_.members)
            {
                if (a.agentName.Equals(agent_.agentName))
                {
                    MessageBox.Show(a.agentName+" is already a member of selected group..", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            // The window closes only after a successful add; each rejection above returns and
            // leaves it open for correction.
            group_.addMember(agent_);
            this.Close();

        }
    }
}
