/// <summary>
/// A task with a start call and a completion call.
/// </summary>
public interface IRenvevoTask
{
	void Start();
	
	void Complete();
}
