using System;
using System.IO; 
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using Elbenor.Data;

namespace Elbenor.Biz.Photography
{
	public abstract class Pager
	{
		private int currentPage = 1, size;

		protected Pager()	{}

		#region Abstract Property
		//mean property so you can't set the record count
		public abstract int Count { get; }
		#endregion

		public int PageSize
		{
			get 
			{ return (size == 0) ? Count : size; }
			set 
			{ if(size != value) { currentPage = 1; }
			 size = (value > Count) ? 0 : value; 
			}
		}

		public int PageCount
		{ get 
			{ return (PageSize == 0) ? 0 : (Count / PageSize) + ((Count % PageSize == 0) ? 0 : 1); }
		}

		public int Page
		{ get { return currentPage; }
		  set { currentPage =  (value < 1) ? PageCount : 
							   (value > PageCount) ? 1 : value; }
		}

		public int FirstRecord { get { return PageSize * Page - PageSize + ((Count == 0) ? 0 : 1); } }
	
		public int LastRecord { get { return (PageSize * Page <= Count) ? PageSize * Page : Count; } }

		public string CurrentRecordText
		{ get { return String.Format("{0} to {1}", FirstRecord.ToString(), LastRecord.ToString()); } }

		public string CurrentPageText
		{ get { return String.Format("{0} of {1}", Page.ToString(), PageCount.ToString()); } }
	}


	[Serializable]
	[XmlInclude(typeof(Photo))]
	public class PhotoFile
	{
		private string file;
		private int photoHeight, photoWidth;
		private string dir;

		public PhotoFile() {}

		[XmlAttribute("file")]
		public string FileName
		{
			get { return file; }
			set { file  = value; }
		}

		[XmlAttribute("height")]
		public int Height
		{
			get { return photoHeight; }
			set { photoHeight = value; }
		}

		[XmlAttribute("width")]
		public int Width
		{
			get { return photoWidth; }
			set { photoWidth = value; }
		}

		[XmlIgnore]
		public string ImageFolder
		{
			get 
			{ return dir; }
			set { dir = value; }
		}
			
		[XmlIgnore]
		public string ImageUrl
		{ get { return String.Format("images/{0}/{1}", dir, FileName); } }

		[XmlIgnore]
		public bool FileExists
		{ get { return File.Exists(
				String.Format("{0}/{1}", 
				               AppDomain.CurrentDomain.BaseDirectory, 
				                ImageUrl)); }
		}	
	}


	public class SetFacade
	{
		private int winHeight, winWidth;

		public SetFacade() {}

		public int WindowHeight
		{ 
			get { return winHeight; }
			set { winHeight = value; }
		}

		public int WindowWidth
		{ 
			get { return winWidth; }
			set { winWidth = value; }
		}
	}


	[Serializable]
	public class Photo: PhotoFile
	{
		private int photoId;
		private PhotoType picType;
		private int parentId;
		private string photoName;
		private string desc;
		private bool show;
		private int catOrder;
		private SetFacade facade;

		public Photo() {}

		[XmlAttribute("id")]
		public int Id
		{
			get { return photoId; }  
			set { photoId = value; }
		}

		[XmlIgnore]
		public PhotoType Type
		{
			get { return picType; }
			set { picType = value; }
		}

		[XmlAttribute("parent")]
		public int ParentPic
		{
			get { return parentId; }
			set { parentId = value; }
		}

		[XmlAttribute("name")]
		public string Name
		{
			get { return photoName; }
			set { photoName = value; }
		}
		
		[XmlAttribute("description")]
		public string Description
		{
			get { return desc; }
			set { desc = value; }
		}

		[XmlAttribute("home")]
		public bool ShowHome
		{
			get { return show; }
			set { show = value; }
		}

		[XmlAttribute("order")]
		public int Order
		{
			get { return catOrder; }
			set { catOrder = value; }
		}

		[XmlIgnore]
		public SetFacade SetDisplay
		{
			get { return facade; }
			set { facade = value; }
		}
	}

	
	[Serializable]
	public class PhotoFileCollection: Pager, System.Collections.ICollection 
	{
		private ArrayList photoList = new ArrayList();

		public PhotoFileCollection() {}

		#region Access to Collection
		public virtual PhotoFile this[int index]
		{
			get
			{
				if (index >= photoList.Count)
				{ throw new ArgumentOutOfRangeException(
					   "index", 
					   index,
					   String.Format("You've attempted to access a Photo at index of {0} which is greater than the {1}, the number of Photos in the collection.", index.ToString(), photoList.Count.ToString())); }

				return (PhotoFile)photoList[index];
			}
		}


		public ArrayList View()
		{ return View(PageType.Current); }

		public ArrayList View(PageType page)
		{ Page+=(int)page;
		  return photoList.GetRange(
			  (FirstRecord == 0) ? 0 : FirstRecord - 1, LastRecord - FirstRecord + ((LastRecord == 0) ? 0 : 1));
		}
		#endregion

		#region Manipulating Collection
		public void Add(PhotoFile newPhoto)		
		{ photoList.Add(newPhoto); }
		
		
		public void Remove(PhotoFile removePhoto)
		{ photoList.Remove(removePhoto); }
		#endregion

		#region Pager Overides
		[XmlIgnore]
		public override int Count { get { return photoList.Count; } }
		#endregion


		#region ICollection Members
		[XmlIgnore]
		public string Xml
		{ 
			get
			{
				try
				{
				    XmlSerializer exchangeFormatter = 
					    new System.Xml.Serialization.XmlSerializer(this.GetType());
				    MemoryStream memStream = new MemoryStream();

				    exchangeFormatter.Serialize(memStream, this);
				    memStream.Position = 0;

				    return new StreamReader(memStream).ReadToEnd(); 
				}
				catch (Exception ex)
				{ return String.Format("Error: {0}", ex.ToString()); }
			}
		}


		[XmlIgnore]
		public bool IsSynchronized	{ get { return false; } }

		[XmlIgnore]
		public object SyncRoot { get { return this; } }


		public void CopyTo(Array a, int index)
		{ photoList.CopyTo(a, index); }
		#endregion

	
		#region IEnumerable Members
		public System.Collections.IEnumerator GetEnumerator()
		{ return photoList.GetEnumerator(); }
		#endregion
	}


	[Serializable]
	public class PhotoCollection: PhotoFileCollection 
	{
		#region Overridies
		public override PhotoFile this[int index]
		{ get { return (Photo)base[index]; } }
		#endregion
	}


    [Serializable]
	public class Search
	{
		private string searchText;
		private string searchWordOne;
		private string searchWordTwo;
		private string searchWordThree;
		private bool searchOr = true;

	    public Search(string searchText)
		{ this.searchText = searchText;
		  ParseSearchText();
		}

		private void ParseSearchText()
		{ searchOr = true;
		  searchWordOne = searchWordTwo = searchWordThree = null;
		  if(Array.IndexOf(searchText.Split(' '), "and") >= 0)
		  { searchOr = false; }

		  //split text into words as array and store
		  //in instance string variables excluding 'or' and 'and'
		  string textTrim = searchText.Trim();
		  string[] wordAry = textTrim.Split(' ');
		  int wordCnt = 1;
		  foreach(string word in wordAry)
		  { if(word.Trim().Length > 1 && word != "or" && word != "and")
		    { switch(wordCnt)
			  { case 1: searchWordOne = word.Trim(); break;
				case 2: searchWordTwo = word.Trim(); break;
				case 3: searchWordThree = word.Trim(); break;
				default: return;
			  }
	          ++wordCnt;
			}
		  }
		}

		public string Text
		{ get { return searchText; }
		  set 
		  { searchText = value;
		    ParseSearchText();
		  }
		}

	
		public bool Or
		{ get { return searchOr; }
		  set { searchOr = value; } 
		}


		public string WordOne
		{ get { return searchWordOne; }
		  set { searchWordOne = value; }
		}


		public string WordTwo
		{ get { return searchWordTwo; }
		  set { searchWordTwo = value; }
		}


		public string WordThree
		{ get { return searchWordThree; }
		  set { searchWordThree = value; }
		}
	}
}
