/*
 * Carries an ExternalInterfaceCall as the payload of a standard .NET event: the constructor stores
 * the call and the read-only FunctionCall property hands it to handlers.
 */
namespace Flash.External {
	
	//##############################################################################
	
	public class ExternalInterfaceCallEventArgs : System.EventArgs {
		
		//==========================================================================
		
		private ExternalInterfaceCall _functionCall;
		
		/// <summary>
		/// Stores the argument as given with no check, so a null call reaches handlers as null.
		/// </summary>
		public ExternalInterfaceCallEventArgs(ExternalInterfaceCall functionCall) {
			_functionCall = functionCall;
		}
		public ExternalInterfaceCall FunctionCall {
			get { return _functionCall; }
		}
		
		//==========================================================================
		
	} // class ExternalInterfaceCallEventArgs
	
	//##############################################################################
	
} // namespace Flash.External
