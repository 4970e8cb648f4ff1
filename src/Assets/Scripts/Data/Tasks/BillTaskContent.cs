/*
 * Describes a bill task: a title, its issue and department, and a list of policies, each marked
 * Good or Bad. The constructor fixes the task type to Bill.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class BillTaskContent : BaseTaskContent 
{
	public class Policy 
	{
		public enum Type 
		{
			Good, 
			Bad
		}

		public string id   { get; private set; }
		public string content { get; private set; }
		public Type type { get; private set; }

		public Policy(string id, string content, Type type) 
		{
			this.id = id;
			this.content = content;
			this.type = type;
		}
	}

	public string title { get; private set; }
	public IssueType issue { get; private set; }
	public DepartmentType department { get; private set; }

	private readonly List<Policy> _policies;
	/// <summary>
	/// Views the list given to the constructor without copying it, so the policies keep their file
	/// order.
	/// </summary>
	public ReadOnlyCollection<Policy> policies 
	{
		get { return _policies.AsReadOnly(); }
	}

	public BillTaskContent(string id, string title, IssueType issue, DepartmentType department, List<Policy> policies) 
	{
		this.id = id;
		this.title = title;
		this.issue = issue;
		this.department = department;
		_policies = policies;
		type = TaskType.Bill;
	}
}
