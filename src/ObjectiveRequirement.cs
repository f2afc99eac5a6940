/*
 * Passes when the objective with the given ID, looked up through GameData, is achieved or open,
 * depending on the operation; any other operation throws.
 */
using System;
using LS3Client;

public class ObjectiveRequirement : Requirement
{
	private string Operation;

	private string ID = string.Empty;

	public ObjectiveRequirement(string ID, string operation)
	{
		Operation = operation;
		this.ID = ID;
	}

	public override bool Check(int count = 1)
	{
		if (Operation == "achieved")
		{
			return GameData.GetObjective(ID).Achieved;
		}
		if (Operation == "open")
		{
			return GameData.GetObjective(ID).Open;
		}
		throw new Exception("Wrong requirement operation");
	}
}
