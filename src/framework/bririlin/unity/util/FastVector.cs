using System;

namespace bririlin.unity.util
{
	public class FastVector : FastVector<object>
	{
		public void AddElement(object obj)
		{
			Add(obj);
		}

		public object FirstElement()
		{
			return ElementAt(0);
		}

		public object LastElement()
		{
			return ElementAt(size_ - 1);
		}

		public void InsertElementAt(object obj, int index)
		{
			Add(obj);
			Array.Copy(data_, index, data_, index + 1, size_ - 1 - index);
			data_[index] = obj;
		}

		public void RemoveAllElements()
		{
			Array.Clear(data_, 0, size_);
			size_ = 0;
		}
	}

	public class FastVector<T>
	{
		protected T[] data_ = new T[8];
		protected int size_;

		public int Size()
		{
			return size_;
		}

		public T ElementAt(int index)
		{
			return data_[index];
		}

		public void Add(T obj)
		{
			if (size_ == data_.Length) Array.Resize(ref data_, size_ * 2);
			data_[size_++] = obj;
		}

		public bool Contains(T obj)
		{
			return Array.IndexOf(data_, obj, 0, size_) >= 0;
		}

		public void RemoveElementAt(int index)
		{
			size_--;
			Array.Copy(data_, index + 1, data_, index, size_ - index);
			data_[size_] = default(T);
		}

		public void RemoveElement(T obj)
		{
			int index = Array.IndexOf(data_, obj, 0, size_);
			if (index >= 0) RemoveElementAt(index);
		}

		// Empties the vector but keeps its storage for reuse.
		public void RemoveAllElementsKeep()
		{
			size_ = 0;
		}
	}
}
