/*
 * Pairs an Animator parameter name with its hash; the implicit int conversion lets instances go
 * straight into Animator calls that take ids.
 */
using UnityEngine;

public class MecanimParameter
{
	public MecanimParameter(string parameterName)
	{
		this.Id = Animator.StringToHash(parameterName);
		this.Name = parameterName;
	}

	public int Id { get; private set; }

	public string Name { get; private set; }

	public static implicit operator int(MecanimParameter mecanimParameter)
	{
		return mecanimParameter.Id;
	}
}
