/*
 * Pairs a CEventDTO handler with a flag marking it for one-time use; Destroy releases the handler.
 */
namespace ObvoVan
{

/**
 * Catapult callback object
 */
public class CCallback
{
	public delegate void OnCatapultEventHandler(CEventDTO dto);
	public OnCatapultEventHandler Callback;
	public bool ShouldTriggerOnce;

	/**
	 * Constructor
	 */
	public CCallback(OnCatapultEventHandler callback, bool shouldTriggerOnce=false)
	{
		Callback = callback;
		ShouldTriggerOnce = shouldTriggerOnce;
	}


	/**
	 * Destructor
	 */
	public void Destroy()
	{
		// Dropping the delegate releases its target object; ShouldTriggerOnce keeps its value.
		Callback = null;
	}
}

}
