using System;
using System.IO;
using System.Runtime.Serialization;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Xunit;

// The engines keep static state and paths relative to the working directory: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh working directory two levels below an empty folder, where the program's
/// "..\..\Database" store lands, and builds the io wrappers through their deserialisation
/// constructors (their other constructors read MainWindow, a WPF type).
/// </summary>
public abstract class Store
{
    protected const string Cluster = "c1";

    protected Store()
    {
        string root = Path.Combine(Path.GetTempPath(), "pmisusean-" + Guid.NewGuid().ToString("N"), "bin", "run");
        Directory.CreateDirectory(root);
        Directory.SetCurrentDirectory(root);
    }

    protected static T Wrap<T>(string key, object value, params object[] more)
    {
        SerializationInfo info = new SerializationInfo(typeof(T), new FormatterConverter());
        info.AddValue("projectClusterName", Cluster);
        info.AddValue(key, value);
        for (int i = 0; i < more.Length; i += 2) info.AddValue((string)more[i], more[i + 1]);
        return (T)Activator.CreateInstance(typeof(T), info, new StreamingContext());
    }

    /// <summary>Stores an empty machine the way addStateMachineDB does.</summary>
    protected static void StoreMachine(string machineName)
    {
        StateMachine machine = new StateMachine();
        machine.machineName = machineName;
        machine.clusterName = Cluster;
        StateMachineSerialisationEngine.serialise(machineName, Cluster, Wrap<StateMachineDB>("stateMachine", machine));
    }
}
