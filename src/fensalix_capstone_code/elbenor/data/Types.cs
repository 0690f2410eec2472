namespace Elbenor.Data
{
	public enum PhotoType
	{ Thumbnail = 1,
	  Full = 2
	}


	//View adds its value to the current page
	public enum PageType
	{ Previous = -1,
	  /// <summary>
	  /// View(Current) shows the same page again. Next past the last page and Previous before the
	  /// first wrap around, as the tests show.
	  /// </summary>
	  Current = 0,
	  Next = 1
	}
}
