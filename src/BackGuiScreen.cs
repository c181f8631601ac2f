using UnityEngine;

/// <summary>
/// Pairs a GuiScreen with its NameAndArgs string.
/// </summary>
internal class BackGuiScreen
{
		public GuiScreen Screen;
		public string NameAndArgs;
		
		/// <summary>
		/// Stores both as given; null is not rejected.
		/// </summary>
		public BackGuiScreen(GuiScreen screen, string nameAndArgs)
		{
				Screen     = screen;
				NameAndArgs = nameAndArgs;
		}
}
