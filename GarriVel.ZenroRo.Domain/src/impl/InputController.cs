/*
 * Reports whole seconds since the last keyboard or mouse input through GetLastInputInfo, or -1
 * when that call fails.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl
{
	public class InputController:IInputController
	{	
		private APIMap.LASTINPUTINFO lastInputInfo;
		
		public InputController()
		{
			lastInputInfo = new APIMap.LASTINPUTINFO();
			lastInputInfo.size = Marshal.SizeOf(lastInputInfo);
		}
		
		private bool couldReadLastInputInfo
		{
			get {
				lastInputInfo.time = 0;
				return APIMap.GetLastInputInfo(ref lastInputInfo);
			}
		}
		
		private int secondsSinceLastUserInput {
			get {
				// Both values are millisecond tick counts; 125000 now and 5000 at last input give
				// 120.
				return (Environment.TickCount - lastInputInfo.time)/1000;
			}
		}
		
		public int getSecondsSinceLastUserInput()
		{
			if (!couldReadLastInputInfo)
				return -1;
			return secondsSinceLastUserInput;
		}
	}
}
