namespace Calvirel.BrabeLor.Models
{
	/// <summary>
	/// Represents the progress state in Export operation.
	/// </summary>
	public delegate void ExportProgressEventHandler (ExportProgressEventArgs args);
	
	/// <summary>
	/// Represents the method that will handle ExportFinished  event
	/// </summary>
	public delegate void ExportFinishedEventHandler (string name);
}
