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
    }
 
    public T Pop()
    {
        return buffer[currentIndex--];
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
