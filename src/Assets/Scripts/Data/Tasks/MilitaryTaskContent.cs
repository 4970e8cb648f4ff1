/*
 * Describes a military task: a description, the armed forces listed for it, a war turn number, and
 * newspaper text for success and for failure. The constructor fixes the task type to Military.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class MilitaryTaskContent : BaseTaskContent 
{
	public enum ArmedForce 
	{
		Army,
		Marines,
		Navy,
		Airforce,
		CoastGuard,
		NoIntervention
	}

	private readonly List<ArmedForce> _armedForces;
	/// <summary>
	/// Views the constructor's list, which the loader fills with up to five forces after dropping
	/// None entries.
	/// </summary>
	public ReadOnlyCollection<ArmedForce> armedForces 
	{
		get { return _armedForces.AsReadOnly(); }
	}

	#region Getters and Setters
	public string description { get; protected set; }
	public bool canIntervene { get; protected set; }
	public int warTurn { get; protected set; }
	public NewspaperContent successPaper { get; protected set; }
	public NewspaperContent failPaper { get; protected set; }
	#endregion

	public MilitaryTaskContent(string id, string description, List<ArmedForce> armedForces, 
		int warTurn, NewspaperContent successPaper, NewspaperContent failPaper) 
	{
		this.id = id;
		this.description = description;
		this.warTurn = warTurn;
		this.successPaper = successPaper;
		this.failPaper = failPaper;
		_armedForces = armedForces;
		type = TaskType.Military;
	}
}
