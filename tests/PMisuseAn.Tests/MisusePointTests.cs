/*
 * xUnit tests that build one machine in the test store, then mark and unmark misuse points on one
 * of its states, one action and one transition. After each change they reload the machine or its
 * mitigation references with the load calls, so the checks read what was stored. A last test
 * checks that MitigationReferences.removeAction matches an action by its state as well as its
 * name.
 */
using System.Linq;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Xunit;
using Action = PMisuseAn.behaviour.model.Action;

/// <summary>
/// Store's constructor runs before this one, so each test's fresh working directory exists before
/// machine m1 is written into it; xUnit makes a new instance for every test, so no test sees
/// another's data.
/// </summary>
public class MisusePointTests : Store
{
    /// <summary>Machine m1: states s1 and s2, action a1 on s1, transition t1 from s1 to s2 on e1.</summary>
    public MisusePointTests()
    {
        // The machine is stored empty first; the calls below then add its states, event,
        // transition and action by machine name and cluster.
        StoreMachine("m1");
        MisUseAnObjectsDB.addStateDB("m1", "s1", "", Cluster);
        MisUseAnObjectsDB.addStateDB("m1", "s2", "", Cluster);
        MisUseAnObjectsDB.addEventDB(new Event { name = "e1", machineName = "m1", clusterName = Cluster }, Cluster);
        MisUseAnObjectsDB.addStateTransitionDB(new Transition { transitionName = "t1", startState = "s1", endState = "s2", associatedEevent = "e1", machineName = "m1", clusterName = Cluster }, Cluster);
        MisUseAnObjectsDB.addStateActionDB(new Action { name = "a1", stateName = "s1", machineName = "m1", clusterName = Cluster }, Cluster);
    }

    /// <summary>
    /// Mark(true) adds and Mark(false) removes the same three misuse points: state s1, action a1 on
    /// s1, and transition t1, which is named with its start state, end state and event; s2 is never
    /// marked.
    /// </summary>
    static void Mark(bool on)
    {
        if (on)
        {
            MisUseAnObjectsDB.addStateMisusePointDB("s1", "m1", Cluster);
            MisUseAnObjectsDB.addStateActionMisusePointDB("a1", "s1", "m1", Cluster);
            MisUseAnObjectsDB.addTransitionMisusePointDB("t1", "s1", "s2", "e1", "m1", Cluster);
        }
        else
        {
            MisUseAnObjectsDB.removeStateMisusePointDB("s1", "m1", Cluster);
            MisUseAnObjectsDB.removeStateActionMisusePointDB("a1", "s1", "m1", Cluster);
            MisUseAnObjectsDB.removeTransitionMisusePointDB("t1", "s1", "s2", "e1", "m1", Cluster);
        }
    }

    [Fact]
    public void StatesActionsAndTransitionsAreMarkedAndUnmarked()
    {
        Mark(true);

        StateMachine m = MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster);
        // The expected sequence assumes states load in the order they were added, s1 then s2, and
        // shows that only s1 was marked.
        Assert.Equal(new[] { true, false }, m.states.Select(s => s.isMisusePoint));
        Assert.True(m.getStateAction("a1", "s1").isMisusePoint);
        // Assert.Single also checks that exactly one transition was loaded, and returns it for the
        // flag check.
        Assert.True(Assert.Single(m.transitions).isMisusePoint);

        Mark(false);

        // m is loaded again so the assertions read the flags as stored after unmarking.
        m = MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster);
        Assert.False(m.getState("s1").isMisusePoint);
        Assert.False(m.getStateAction("a1", "s1").isMisusePoint);
        Assert.False(Assert.Single(m.transitions).isMisusePoint);
    }

    [Fact]
    public void ReferencesAreStoredWithTheirItemAndDroppedWithItsMisusePoint()
    {
        Mark(true);
        StateMachine m = MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster);
        // As the reference window does: fill what load returns, then add it back.
        MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB("s1", "m1", Cluster);
        // s1's references are given the other state, s2, so the check below can tell the owning
        // state from the referenced one.
        refs.addState(m.getState("s2"));
        MisUseAnObjectsDB.addStateMitigationReferencesDB("s1", refs, "m1", Cluster);
        refs = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB("a1", "s1", "m1", Cluster);
        refs.addAction(m.getStateAction("a1", "s1"));
        MisUseAnObjectsDB.addStateActionMitigationReferencesDB("a1", "s1", refs, "m1", Cluster);
        refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB("t1", "m1", Cluster);
        refs.addTransition(m.transitions[0]);
        MisUseAnObjectsDB.addTransitionMitigationReferencesDB("t1", refs, "m1", Cluster);

        Assert.Equal("s2", Assert.Single(MisUseAnObjectsDB.loadStateMitigationReferencesDB("s1", "m1", Cluster).states).name);
        Assert.Equal("a1", Assert.Single(MisUseAnObjectsDB.loadStateActionMitigationReferencesDB("a1", "s1", "m1", Cluster).actions).name);
        Assert.Equal("t1", Assert.Single(MisUseAnObjectsDB.loadTransitionMitigationReferencesDB("t1", "m1", Cluster).transitions).transitionName);
        // s2 has no references of its own, which shows the stored list belongs to s1 and not to
        // the state it names.
        Assert.True(MisUseAnObjectsDB.loadStateMitigationReferencesDB("s2", "m1", Cluster).isEmpty);

        Mark(false);

        // Once Mark(false) has run, all three loads come back empty, so removing a misuse point
        // also drops the references stored with it.
        Assert.True(MisUseAnObjectsDB.loadStateMitigationReferencesDB("s1", "m1", Cluster).isEmpty);
        Assert.True(MisUseAnObjectsDB.loadStateActionMitigationReferencesDB("a1", "s1", "m1", Cluster).isEmpty);
        Assert.True(MisUseAnObjectsDB.loadTransitionMitigationReferencesDB("t1", "m1", Cluster).isEmpty);
    }

    [Fact]
    public void RemoveActionRemovesOnlyTheNamedStatesAction()
    {
        // Both actions share the name a1 and differ only by state.
        MitigationReferences refs = new MitigationReferences();
        refs.actions.Add(new Action { name = "a1", stateName = "s1" });
        refs.actions.Add(new Action { name = "a1", stateName = "s2" });

        // A new Action is passed, so for one entry to remain, removal has to match by name and
        // stateName rather than by the instance; the s1 entry must survive.
        refs.removeAction(new Action { name = "a1", stateName = "s2" });

        Assert.Equal("s1", Assert.Single(refs.actions).stateName);
    }
}
