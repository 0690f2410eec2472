using System;
using Elbenor.Biz.Photography;
using Elbenor.Biz.Factory;

namespace Elbenor.Biz.Categories
{
	//the main categories' ids; their names, lowercased, are their image folders
	public enum MainCat
	{ People = 1,
	  Places = 2,
	  Things = 3
	}


	[Serializable] 
	public abstract class Category
	{
		private int catId;
		private string categoryName;

		public Category() {}
		
		public int Id
		{
			get { return catId; } 
			set { catId = value; }
		}


		public string Name
		{
			get { return categoryName; } 
			set { categoryName = value; }
		}

		public abstract void Add();

		public abstract void Remove();
	}


	[Serializable] 
	public class MainCategory: Category
	{
		private Photo catOnPhoto;
		private Photo catOffPhoto;
		private PhotoFileCollection photoFileList;
		private PhotoCollection photoList;

		public MainCategory() {}

		#region Properites
		public Photo OnImage
		{
			get { return catOnPhoto; } 
			set { catOnPhoto = value; }
		}


		public Photo OffImage
		{
			get { return catOffPhoto; }
			set { catOffPhoto = value; }
		}


		public PhotoFileCollection PhotoFiles
		{
			get
			{
				if (photoFileList == null)
					PhotoFactory.GetPics(this);
				
				return photoFileList;
			}
			set { photoFileList = value; }
		}

		
		public PhotoCollection Photos
		{
			get
			{
				if (photoList == null)
					PhotoFactory.GetPics(this);
				
				return photoList;
			}
			set { photoList = value; }
		}
		#endregion		


		public override void Add()
		{ CatFactory.AddCategory(this); }

		public override void Remove()
		{ CatFactory.RemoveCategory(this); }
	}


	[Serializable]
	public class SubCategory: Category
	{
		private MainCategory mainCat;

		public SubCategory() {}

		#region Properites
		public MainCategory Parent
		{
			get { return mainCat; }
			set { mainCat = value; }
		}
		#endregion


		public override void Add() {}

		public override void Remove() {}
	}

	
	[Serializable]
	public class CategoryCollection: System.Collections.ICollection 
	{
		private System.Collections.ArrayList catList = new System.Collections.ArrayList();
		private System.Collections.Hashtable nameList = new System.Collections.Hashtable();

		public CategoryCollection() {}

		#region Accessing Collection
		public Category this[int index]
		{
			get
			{
				if (index >= catList.Count)
				{ throw new ArgumentOutOfRangeException(
					  "index", 
					  index,
					  String.Format("You've attempted to access a Category at index of {0} which is greater than the {1}, the number of Categories in the collection.", index.ToString(), catList.Count.ToString())); }


				return ((Category)catList[index]);
			}
		}

		
		public Category this[MainCat cat]
		{ get {	return this[((int)cat - 1)]; } }


		public Category this[string index]
		{
			get
			{
				if(!nameList.ContainsKey(index))
				{ throw new ArgumentException(String.Format("No category exists with the name of {0}", index), "index"); }

				return ((Category)nameList[index]);
			}
		}


		public bool Exists(string catName)
		{ return nameList.ContainsKey(catName); }
		#endregion 


		#region Manipulating Collection
		public void Add(Category newCat)
		{ catList.Add(newCat);
		  if(newCat.GetType() == typeof(MainCategory))
		  { nameList[newCat.Name.ToLower()] = newCat; }
		}


		public void Remove(Category removeCat)
		{ catList.Remove(removeCat); 
		  if (removeCat.GetType() == typeof(MainCategory))
		  { nameList.Remove(removeCat.Name.ToLower()); }
		}
		#endregion


		#region ICollection Memebers
		public int Count { get { return catList.Count; } }

		public bool IsSynchronized	{ get { return false; } }

		public object SyncRoot { get { return this; } }

		public void CopyTo(Array a, int index)
		{ catList.CopyTo(a, index); }
		#endregion


		#region IEnumerable Members
		public System.Collections.IEnumerator GetEnumerator()
		{ return catList.GetEnumerator(); }
		#endregion
	}
}
