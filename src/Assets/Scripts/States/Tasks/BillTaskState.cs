using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SimpleJSON;

/// <summary>
/// The state of the bill task.
/// </summary>
public class BillTaskState : BaseTaskState
{
	// Data type for storing a single policie's state.
	public class PolicyState : IState
	{
		// Internals

		public JSONNode json { get; set; }

		// Constructor.
		public PolicyState()
		{
			json = new JSONClass();

			// Init defaults.
			id = String.Empty;
			isVetoed = false;
		}

		// Sets/gets the ID of this policy.
		public string id { get { return json["id"]; } set { json["id"] = value; } }

		// Sets/gets a value that indicates whether the policy has been vetoed.
		public bool isVetoed { get { return json["isVetoed"].AsBool; } set { json["isVetoed"].AsBool = value; } }
	}

	// Stores the state of each policy contained in this Bill.
	private List<PolicyState> _policies { get; set; }
	/// <summary>
	/// This is a read-only wrapper over the live list. Callers see later changes but cannot add or
	/// remove policies.
	/// </summary>
	public ReadOnlyCollection<PolicyState> policies { get { return _policies.AsReadOnly(); } }

	// Constructors.
	public BillTaskState(List<PolicyState> policies)
	{
		// The caller's list is kept by reference. Later changes the caller makes to it show up in
		// this bill.
		this._policies = policies;
	}
	public BillTaskState()
	{
		this._policies = new List<PolicyState>();
	}

	// Returns true if all the policies in this bill have been vetoed.
	public bool allPoliciesVetoed
	{
		get
		{
			// An empty bill counts as all vetoed.
			foreach(PolicyState state in _policies)
			{
				if(state.isVetoed == false)
					return false;
			}
			return true;
		}
	}

	// Returns true if the bill has been revised.
	public bool isRevised
	{
		get
		{
			// The bill is revised once at least one policy is vetoed. An empty bill is therefore
			// all vetoed but not revised.
			foreach(PolicyState state in _policies)
			{
				if(state.isVetoed == true)
				{
					return true;
				}
			}
			return false;
		}
	}
}
