using System;

/// <summary>
/// Requirement, to check on game event's state
/// In json file must have class type EventRequirement with constructor params (ID,operation)
/// ----------------------------
/// ID - event's identification.
/// operation - operation type:
/// "happened" - req to send if event happened
/// "nothappened" - req to send if event didn't happen
/// ----------------------------
/// </summary>
public class EventRequirement : Requirement
{
    private string ID;
    private string Operation;

    public EventRequirement(string ID, string operation)
    {
        Operation = operation;
        this.ID = ID;
    }

    /// <summary>
    /// An unknown event ID makes GetEvent return null, which throws. An unknown operation throws
    /// too.
    /// </summary>
    public override bool Check(int count = 1)
    {
        switch (Operation)
        {
            case "happened":
                return GameData.GetEvent(ID).IsHappened;
            case "nothappened":
                return !GameData.GetEvent(ID).IsHappened;
            default:
                throw new Exception("Wrong requirement operation: " + Operation);
        }
    }
}
