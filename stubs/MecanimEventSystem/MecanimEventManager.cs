// Stand-in for MecanimEventManager (Mecanim Event System plug-in): holds the loaded event data and answers which animator states have events, and which.
using System.Collections.Generic;

public static class MecanimEventManager
{
	private static readonly List<MecanimEventData> dataSources = new List<MecanimEventData>();

	public static void SetEventDataSource(MecanimEventData dataSource)
	{
		dataSources.Clear();
		if (dataSource != null)
			dataSources.Add(dataSource);
	}

	public static void SetEventDataSource(MecanimEventData[] dataSources)
	{
		MecanimEventManager.dataSources.Clear();
		foreach (MecanimEventData dataSource in dataSources)
		{
			if (dataSource != null)
				MecanimEventManager.dataSources.Add(dataSource);
		}
	}

	public static void OnLevelLoaded()
	{
		dataSources.Clear();
	}

	// The state hashes, in data order, that the loaded data gives events for on that animator controller's layer.
	public static List<int> GetStates(int animatorControllerId, int layer)
	{
		var states = new List<int>();
		foreach (MecanimEventData dataSource in dataSources)
		{
			if (dataSource == null || dataSource.data == null)
				continue;

			foreach (MecanimEventDataEntry entry in dataSource.data)
			{
				if (entry.animatorController == null || entry.animatorController.GetInstanceID() != animatorControllerId)
					continue;
				if (entry.layer == layer && !states.Contains(entry.stateNameHash))
					states.Add(entry.stateNameHash);
			}
		}
		return states;
	}

	// The events the loaded data gives for that state of that animator controller's layer.
	public static List<MecanimEvent> GetEvents(int animatorControllerId, int layer, int stateNameHash)
	{
		var events = new List<MecanimEvent>();
		foreach (MecanimEventData dataSource in dataSources)
		{
			if (dataSource == null || dataSource.data == null)
				continue;

			foreach (MecanimEventDataEntry entry in dataSource.data)
			{
				if (entry.animatorController != null && entry.animatorController.GetInstanceID() == animatorControllerId
					&& entry.layer == layer && entry.stateNameHash == stateNameHash && entry.events != null)
					events.AddRange(entry.events);
			}
		}
		return events;
	}
}
