/*
 * Fixed-size stack over an array: Add advances the index, wrapping to 0 past the end and
 * overwriting old items, while Pop and Peek read the newest item.
 */
using UnityEngine;


//Curve Structures
public class pcRingBuffer<T>
{
    protected int bufferSize;
    protected int currentIndex;
    protected int itemCount;
    private T[] buffer;
	
    public pcRingBuffer(int size)
    {
        buffer = new T[size];
        bufferSize = size;
        // -1 means empty.
        currentIndex = -1;
    }
 
    public void Add(T item)
    {
        currentIndex++;
        if( currentIndex >= bufferSize )
        {
            currentIndex = 0;
        }
        buffer[currentIndex] = item;
        if( itemCount < bufferSize )
        {
            itemCount++;
        }
    }
 
    public T Pop()
    {
        T item = buffer[currentIndex];
        itemCount--;
        // step back, wrapping to the end while older items remain
        currentIndex = itemCount == 0 ? -1 : (currentIndex + bufferSize - 1) % bufferSize;
        return item;
    }
 
    public T Peek()
    {
        return buffer[currentIndex];
    }

	public bool IsEmpty()
	{
		return currentIndex == -1;
	}
}
