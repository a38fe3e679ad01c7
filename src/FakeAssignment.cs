/*
 * An assignment that only moves officers. Nobody can die on the road; on arrival it runs the
 * optional callback, spends one energy per employee and closes the call, and on return it runs the
 * other callback.
 */
using System;

public class FakeAssignment : Assignment
{
	private Action arrivedCallback;
	private Action returnedCallback;

	public FakeAssignment(Location location, Action arrivedCallback = null, Action returnedCallback = null)
	{
		this.arrivedCallback = arrivedCallback;
		this.returnedCallback = returnedCallback;
		Location = location;
	}

	protected override bool CanDieOnTheRoad(Resource resource)
	{
		return false;
	}

	protected override void OnOfficersArrived()
	{
		if (arrivedCallback != null)
		{
			arrivedCallback();
		}

		// Every allocated resource must be an Employee, because the foreach cast throws otherwise.
		foreach (Employee employee in AllocatedResources)
		{
			employee.ConsumeEnergy(1, false);
		}

		FinishCall();
	}

	protected override void OnOfficersCameBack()
	{
		if (returnedCallback != null)
		{
			returnedCallback();
		}
	}
}
