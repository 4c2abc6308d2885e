namespace Flash.External {
	
	//##############################################################################
	
	public class ExternalInterfaceCall {
		
		//==========================================================================
		
		private string _functionName;
		private object[] _arguments;
		
		/// <summary>
		/// One function call of the ExternalInterface: its name and its decoded arguments.
		/// </summary>
		public ExternalInterfaceCall(string functionName, object[] arguments) {
			_functionName = functionName;
			_arguments = arguments;
		}
		public string FunctionName {
			get { return _functionName; }
		}
		public object[] Arguments {
			get { return _arguments; }
		}
		
		//==========================================================================
		
	} // class ExternalInterfaceCall
	
	//##############################################################################
	
} // namespace Flash.External
