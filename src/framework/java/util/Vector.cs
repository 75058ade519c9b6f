using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	public class Vector : IEnumerable
	{
		protected readonly List<object> list_ = new List<object>();

		public void Add(object obj)
		{
			list_.Add(obj);
		}

		public void AddElement(object obj)
		{
			list_.Add(obj);
		}

		public object ElementAt(int index)
		{
			return list_[index];
		}

		public object FirstElement()
		{
			return list_[0];
		}

		public void InsertElementAt(object obj, int index)
		{
			list_.Insert(index, obj);
		}

		public void SetElementAt(object obj, int index)
		{
			list_[index] = obj;
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}

		public void Clear()
		{
			list_.Clear();
		}

		public int Size()
		{
			return list_.Count;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list_.GetEnumerator();
		}
	}

	// Typed view; the elements stay in the base list, so the vector can be used as a plain Vector too.
	public class Vector<T> : Vector, IEnumerable<T>
	{
		public void Add(T obj)
		{
			list_.Add(obj);
		}

		public void AddElement(T obj)
		{
			list_.Add(obj);
		}

		public new T ElementAt(int index)
		{
			return (T)list_[index];
		}

		public int IndexOf(T obj)
		{
			return list_.IndexOf(obj);
		}

		public bool RemoveElement(T obj)
		{
			return list_.Remove(obj);
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (object o in list_) yield return (T)o;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
