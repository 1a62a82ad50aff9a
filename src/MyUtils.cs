/*
 * Shuffles a float array in place with one forward pass of random swaps.
 */
using UnityEngine;

public class MyUtils {
	
	
	public static void shuffleArray(float[] array){
		
		for (int counter = 0; counter < array.Length - 1; counter++) 
		{ 
			// The lower bound is counter + 1, so no element keeps its slot. For example, a
			// length-2 array always swaps.
			int randomIndex = Random.Range(counter + 1, array.Length );
			
			var value = array[counter]; 
			
			array[counter] = array[randomIndex]; 
			
			array[randomIndex] = value;
		} 
		
	
		
	}
	
	
}
