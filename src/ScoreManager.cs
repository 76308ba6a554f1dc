/*
 * Keeps a persistent singleton table of best scores kept in ascending order, where smaller scores
 * rank higher and 999999 fills empty slots. Start decodes stored bytes from IniFileManager as
 * 4-byte floats and sorts them. AddScoreToTable inserts a score in order and drops the last entry.
 * SaveScoreData re-encodes the table and writes it back.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	
	
	
	public static ScoreManager instance = null;
	private float[] topTenScoreTable;
	private byte[] internalTable;
	
	
	// Use this for initialization
	void Awake () {
		initSingelton();
	}
	void Start () {
		internalTable = IniFileManager.instance.getByteArray();
		
		if(internalTable!=null)
		{
			topTenScoreTable = convertByteToFloat( internalTable);
			for (int i = 0; i < topTenScoreTable.Length; i++)
			{
				// Stored values below 30 become placeholders so that they sort to the end.
				if (topTenScoreTable[i]<30)
				{
					topTenScoreTable[i]=999999;
				}
			}
		}
		else
		{
			// Without stored data, the table starts as ten placeholders.
			topTenScoreTable = new float[10];
			for (int i = 0; i < topTenScoreTable.Length; i++)
			{
				topTenScoreTable[i]=999999;
			}
		}
		if(topTenScoreTable!=null)
			System.Array.Sort(topTenScoreTable,(a,b)=>a.CompareTo(b));
			
	}
	
	public void SaveScoreData(){
		System.Array.Sort(topTenScoreTable,(a,b)=>a.CompareTo(b));
		internalTable = convertFloatToByte(topTenScoreTable);
		IniFileManager.instance.setByteArray(internalTable);
	}
	
	public void AddScoreToTable(float score)
	{
		
		// The score goes just after the last smaller entry. In [40, 50, 60, ...], 55 finds index 1
		// and lands at 2. If every entry is smaller, nothing is inserted.
		int posToReplace = System.Array.FindLastIndex(topTenScoreTable, x=> x<score);
		if(posToReplace==-1)
		{
			moveMemeberOnePlaceUp(0);
			topTenScoreTable[0] = score;
		}
		else
		if((posToReplace +1)<topTenScoreTable.Length)
		{
			moveMemeberOnePlaceUp(posToReplace +1);
			topTenScoreTable[posToReplace +1] = score;
		}
		
	}
	
	public int GetCurrentRank(float score)
	{
		if(topTenScoreTable == null)
		{
			return 1; 
		}
		// The rank is the insertion index plus one, so 55 in [40, 50, 60, ...] ranks 3.
		int posToReplace = System.Array.FindLastIndex(topTenScoreTable, x=> x<score);
		if(posToReplace==-1)
		{
			return 1;
		}
		else
		return posToReplace +2;
	}
	
	void initSingelton()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			// A second instance destroys its own object, so only the first survives scene loads.
			Destroy(this.gameObject);
		}    
		DontDestroyOnLoad(this.gameObject);
	}
	
	private float[] convertByteToFloat (byte[] array)
	{
		if (array == null)
		{
			return null;
		}
	   // Bytes beyond a multiple of four are ignored; BitConverter and BlockCopy both use the
	   // machine's byte order.
	   float[] floatArr= new float[array.Length/4];
	   for (int i = 0; i < floatArr.Length; i++)
	   {
		 floatArr[i] = System.BitConverter.ToSingle(array,i*4);
	   }
	   return floatArr;
	}
	private byte[] convertFloatToByte (float[] array)
	{
		byte[] byteArr  = new byte[array.Length*4];
		
		System.Buffer.BlockCopy(array, 0, byteArr, 0, byteArr.Length);

		return byteArr;
	}
	
	private void moveMemeberOnePlaceUp(int startIndex)
	{
		if (startIndex==topTenScoreTable.Length -1)
			return; 
		// Shifts entries one place toward the end from startIndex, dropping the last; at the last
		// index nothing shifts and the entry is overwritten.
		System.Array.Copy(topTenScoreTable,startIndex,topTenScoreTable,startIndex+1,(topTenScoreTable.Length -(startIndex +1))); 
	}
}
