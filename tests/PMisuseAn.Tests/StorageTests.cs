/*
 * xUnit tests that store project content through MisUseAnObjectsDB and the serialisation engines,
 * then read it back with the load and find methods and assert on what comes back. Each class
 * inherits Cluster, StoreMachine and Wrap from Store, and each test writes only into Cluster, or
 * into Cluster and "c2". The tests cover project creation and deletion, editing and cloning state
 * machines, loading attributes, actors, policies and groups, aggregation statements, cascading
 * attribute deletion, and the exception thrown for an unreadable policy function.
 */
using System.Collections.Generic;
using System.Linq;
using Attribute = PMisuseAn.Attribute;
using Actor = PMisuseAn.Actor;
using Policy = PMisuseAn.Policy;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Xunit;
using Action = PMisuseAn.behaviour.model.Action;

/// <summary>
/// Checks that deleting one cluster removes its clusters entry, machines and policy statements
/// while leaving another cluster intact.
/// </summary>
public class ClusterTests : Store
{
    [Fact]
    public void ProjectIsCreatedListedAndDeletedWithItsContent()
    {
        MisUseAnObjectsDB.addClusterDB(Cluster);
        MisUseAnObjectsDB.addClusterDB("c2");
        // Adding Cluster a second time must not create a second entry, because the assertion below
        // expects exactly two clusters.
        MisUseAnObjectsDB.addClusterDB(Cluster);
        // Machine m1 lives only in Cluster, so after the delete it must no longer load from there.
        StoreMachine("m1");
        // One identical policy goes into each cluster, so the surviving copy in c2 shows that
        // deletion is limited to the named cluster.
        foreach (string c in new[] { Cluster, "c2" })
            PolicyStatementSerialisationEngine.serialise(Wrap<PolicyStatementDB>("policyStatement", "IF name THEN doctor",
                "policyID", "p1", "transmissionPrinciple", "0"), c);
        // The sort removes any dependence on the store's return order. The expected array lists
        // Cluster first, so this holds only while Cluster sorts before "c2".
        Assert.Equal(new[] { Cluster, "c2" }, MisUseAnObjectsDB.loadAllClusters().OrderBy(c => c));

        MisUseAnObjectsDB.deleteClusterDB(Cluster);

        Assert.Equal(new[] { "c2" }, MisUseAnObjectsDB.loadAllClusters());
        Assert.Empty(MisUseAnObjectsDB.loadAllmachines(Cluster));
        Assert.Empty(MisUseAnObjectsDB.loadAllPolicyStatementsFull(Cluster));
        Assert.Single(MisUseAnObjectsDB.loadAllPolicyStatementsFull("c2"));
    }
}

/// <summary>
/// Round-trips every editable part of a stored state machine and checks how cloning handles new and
/// existing names.
/// </summary>
public class StateMachineEditTests : Store
{
    /// <summary>
    /// All states built here belong to machine m1 in the test cluster, which the add and update
    /// calls below use to locate them.
    /// </summary>
    static State NewState(string name, string desc)
    {
        return new State { name = name, description = desc, machineName = "m1", clusterName = Cluster };
    }

    [Fact]
    public void StatesEventsTransitionsAndActionsAreAddedUpdatedAndDeleted()
    {
        StoreMachine("m1");
        MisUseAnObjectsDB.addStateDB(NewState("s1", "first"), Cluster);
        // This second overload of addStateDB takes the machine, name, description and cluster as
        // separate values instead of a State object.
        MisUseAnObjectsDB.addStateDB("m1", "s2", "second", Cluster);
        // The update finds s1 by name, machine and cluster and replaces its description, so the
        // reload reads "changed" instead of "first".
        MisUseAnObjectsDB.updateStateDB(NewState("s1", "changed"), Cluster);
        MisUseAnObjectsDB.addEventDB(new Event { name = "e1", type = "request", machineName = "m1", clusterName = Cluster }, Cluster);
        MisUseAnObjectsDB.updateEventDB(new Event { name = "e1", type = "response", machineName = "m1", clusterName = Cluster }, Cluster);
        Transition t = new Transition { transitionName = "t1", startState = "s1", endState = "s2", associatedEevent = "e1", machineName = "m1", clusterName = Cluster };
        MisUseAnObjectsDB.addStateTransitionDB(t, Cluster);
        // p1 is added after the transition was first stored, so only the update can carry it into
        // storage; the policyIDs assertion depends on that.
        t.addPolicyID("p1");
        MisUseAnObjectsDB.updateStateTransitionDB(t, Cluster);
        MisUseAnObjectsDB.addStateActionDB(new Action { name = "a1", stateName = "s2", machineName = "m1", clusterName = Cluster }, Cluster);
        MisUseAnObjectsDB.updateStateActionDB(new Action { name = "a1", description = "acts", stateName = "s2", machineName = "m1", clusterName = Cluster }, Cluster);
        // Start and end states are checked through getStartState and getEndState, not through the
        // loaded machine.
        MisUseAnObjectsDB.addStateMachineStartStateDB("s1", "m1", Cluster);
        MisUseAnObjectsDB.addStateMachineEndStateDB("s2", "m1", Cluster);

        StateMachine m = MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster);
        Assert.Equal("changed", m.getState("s1").description);
        Assert.Equal("response", Assert.Single(m.events).type);
        Assert.Equal(new[] { "p1" }, Assert.Single(m.transitions).policyIDs);
        Assert.Equal("acts", Assert.Single(m.getState("s2").actions).description);
        Assert.Equal("s1", MisUseAnObjectsDB.getStartState("m1", Cluster));
        Assert.Equal("s2", MisUseAnObjectsDB.getEndState("m1", Cluster));

        MisUseAnObjectsDB.deleteStateActionDB("m1", "s2", "a1", Cluster);
        // The transition is deleted using the same object it was stored with, identified by its
        // name, states and event.
        MisUseAnObjectsDB.deleteStateTransitionDBTransStateEvent(t, Cluster);
        MisUseAnObjectsDB.deleteEventDB("m1", "e1", Cluster);
        // Only s1 is deleted, so s2 remains and shows that its action was removed, not lost with
        // the state.
        MisUseAnObjectsDB.deleteStateDB("m1", "s1", Cluster);

        m = MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster);
        Assert.Equal(new[] { "s2" }, m.states.Select(s => s.name));
        Assert.Empty(m.getState("s2").actions);
        Assert.Empty(m.events);
        Assert.Empty(m.transitions);
    }

    [Fact]
    public void CloneCopiesTheMachineUnderTheNewNameAndNeverOverwrites()
    {
        StoreMachine("m1");
        MisUseAnObjectsDB.addStateDB(NewState("s1", "first"), Cluster);
        MisUseAnObjectsDB.addStateActionDB(new Action { name = "a1", stateName = "s1", machineName = "m1", clusterName = Cluster }, Cluster);
        MisUseAnObjectsDB.addStateMachineStartStateDB("s1", "m1", Cluster);
        // m3 already exists as an empty machine before cloning, so the second clone targets a
        // taken name.
        StoreMachine("m3");

        MisUseAnObjectsDB.cloneStateMachineDB("m1", "m2", Cluster);
        MisUseAnObjectsDB.cloneStateMachineDB("m1", "m3", Cluster);

        StateMachine clone = MisUseAnObjectsDB.loadStateMachineDB("m2", Cluster);
        Assert.Equal("m2", clone.machineName);
        // The cloned action carries the new machine name m2, so the children are re-keyed and not
        // just the machine row.
        Assert.Equal("m2", clone.getState("s1").actions.Single().machineName);
        Assert.Equal("s1", MisUseAnObjectsDB.getStartState("m2", Cluster));
        // The source machine keeps its own name on its states after cloning.
        Assert.Equal("m1", MisUseAnObjectsDB.loadStateMachineDB("m1", Cluster).getState("s1").machineName);
        // m3 still has no states, so cloning onto an existing name leaves that machine unchanged.
        Assert.Empty(MisUseAnObjectsDB.loadStateMachineDB("m3", Cluster).states);
    }
}

/// <summary>
/// Stores attributes, actors, policies, groups and aggregation statements, then checks the loaders
/// and the cascade on attribute deletion.
/// </summary>
public class ProjectContentTests : Store
{
    [Fact]
    public void StoredAttributesActorsPoliciesAndGroupsAreLoaded()
    {
        // The same Attribute object is serialised on its own and also attached to the actor, so
        // both loads should report "name".
        Attribute name = new Attribute { name = "name" };
        AttributeSerialisationEngine.serialise("name", Cluster, Wrap<AttributeDB>("attribute", name));
        Actor doctor = new Actor { name = "doctor" };
        doctor.addAttribute(name);
        ActorSerialisationEngine.serialise("doctor", Cluster, Wrap<ActorDB>("actor", doctor));
        PolicyStatementSerialisationEngine.serialise(Wrap<PolicyStatementDB>("policyStatement", "IF name THEN doctor",
            "policyID", "p1", "transmissionPrinciple", "0"), Cluster);
        Group ward = new Group { groupName = "ward", clusterName = Cluster };
        ward.addMember(new Agent { agentName = "bob" });
        GroupSerialisationEngine.serialise("ward", Cluster, Wrap<GroupDB>("group", ward));

        Assert.Equal("name", Assert.Single(MisUseAnObjectsDB.loadAllAttributes(Cluster)).name);
        Assert.Equal("name", Assert.Single(Assert.Single(MisUseAnObjectsDB.loadAllActorsFull(Cluster)).attributes).name);
        Policy p = Assert.Single(MisUseAnObjectsDB.loadAllPolicyStatementsFull(Cluster));
        // The three policy fields are compared in one array, in the order id, statement,
        // transmission principle.
        Assert.Equal(new[] { "p1", "IF name THEN doctor", "0" }, new[] { p.id, p.statement, p.transmissionPrinciple });
        Assert.Equal(new[] { "ward" }, MisUseAnObjectsDB.loadAllGroupNamesDB(Cluster));
        Assert.Equal("bob", Assert.Single(MisUseAnObjectsDB.loadGroupDB("ward", Cluster).members).agentName);
    }

    [Fact]
    public void AnAttributeGetsTheAggregationStatementsOfTheAttributesItsStatementsName()
    {
        foreach (string n in new[] { "name", "dob", "postcode" })
            AttributeSerialisationEngine.serialise(n, Cluster, Wrap<AttributeDB>("attribute", new Attribute { name = n }));
        // The statements form a chain: name names dob, and dob names postcode. Loading for name
        // should therefore collect both statements, the second reached through dob.
        foreach (string st in new[] { "name ⊨ dob", "dob ⊨ postcode" })
            AttributeAggregationStatementSerialisationEngine.serialise(Wrap<AttributeAggregationStatementDB>("aggregationStatement", st), Cluster);
        Attribute name = MisUseAnObjectsDB.findAttribute("name", Cluster);

        // The result is not returned; it is written into name.aggregation_statements, which the
        // assertion reads.
        MisUseAnObjectsDB.loadAggregateAttributes(name, Cluster);

        // Sorting puts "dob ⊨ postcode" before "name ⊨ dob", matching the expected order.
        Assert.Equal(new[] { "dob ⊨ postcode", "name ⊨ dob" }, name.aggregation_statements.OrderBy(a => a));
    }

    [Fact]
    public void DeletingAnAttributeDeletesOnlyTheStatementsThatNameIt()
    {
        // "age" is a substring of "page", so the assertions check that deleting age matches whole
        // names and leaves page's statements in place.
        foreach (string n in new[] { "age", "page" })
        {
            AttributeSerialisationEngine.serialise(n, Cluster, Wrap<AttributeDB>("attribute", new Attribute { name = n }));
            PolicyStatementSerialisationEngine.serialise(Wrap<PolicyStatementDB>("policyStatement", "IF " + n + " THEN doctor",
                "policyID", n, "transmissionPrinciple", "0"), Cluster);
            AttributeAggregationStatementSerialisationEngine.serialise(Wrap<AttributeAggregationStatementDB>("aggregationStatement", n + " ⊨ ( dob )"), Cluster);
        }

        MisUseAnObjectsDB.deleteAttribute(MisUseAnObjectsDB.findAttribute("age", Cluster), Cluster);

        Assert.Equal("IF page THEN doctor", Assert.Single(MisUseAnObjectsDB.loadAllPolicyStatementsFull(Cluster)).statement);
        Assert.Equal("page ⊨ ( dob )", Assert.Single(MisUseAnObjectsDB.loadAllAggregationStatements(Cluster)));
        Assert.Equal(new[] { "page" }, MisUseAnObjectsDB.loadAllAttributeNames(Cluster));
    }

    [Fact]
    public void APolicyFunctionThatCannotBeReadThrowsInsteadOfComingBackEmpty()
    {
        // Assert.Throws demands exactly System.Exception, not a derived type, for a policy
        // function that was never stored.
        Assert.Throws<System.Exception>(() => MisUseAnObjectsDB.findPolicyFunction("missing", Cluster));
    }
}
