/*
 * Holds a save slot's terrain as one in-memory string of numbered tags such as <3>...</3>, plus a
 * lastEndPosition entry. The string is loaded from SaveData<slot>.xml in the persistent data path
 * and written back whole by saveTerrainData. Start broadcasts the last end position, then loads
 * the blocks around the player's saved block through loadBlock messages. When that block is
 * missing, Start finds the first missing index, stores a block four below it and reruns itself.
 * Other components append tagged text with CreateXML and request blocks with checkBlock, which
 * either loads stored text or asks for generation with spawnNewBlock.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

[System.Serializable]
public class DemoData {
	public float x;
	public float y;
	public float z;
	public string type;
}

[System.Serializable]
public class UserData {
	public DemoData block;
}

[System.Serializable]
public class xmlManager : MonoBehaviour
{
	//Data we're gonna use for adding new nodes onto the current data Structure
	UserData newData;
	
	//XML File handling vars
	string _FileLocation;
	string _FileName = "SaveData.xml";
	
	private UserData myData;
	
	private string _data;
	Vector3 VPosition = new Vector3();
	
	private int saveNum;
	private string terrainContent;
	private bool spawningTerrain = true;

	public virtual IEnumerator  Start (){
		// spawningTerrain starts true, so only the first run reads the file. The rerun from
		// getLatestBlock reuses terrainContent and the saveNum already read. The file must exist,
		// since File.OpenText throws otherwise.
		if (spawningTerrain){
			_FileLocation = Application.persistentDataPath;
			
			Debug.Log( _FileLocation);
			
			
			saveNum = PlayerPrefs.GetInt("saveNum");
			_FileName = "SaveData"+saveNum+".xml";
			
			//this line loads the file in.
			StreamReader r = File.OpenText(_FileLocation + "/" + _FileName);
			var _info = r.ReadToEnd();
			r.Close();
			
			terrainContent = _info;
			
		}
		
		// Mode 1 resumes from the checkpoint block saved by saveTerrainData. Other modes use the
		// last block the player was tracked on.
		var checkMode = PlayerPrefs.GetInt("gameMode"+saveNum);
        var playerBlock = 0;
        if (checkMode == 1)
            playerBlock = PlayerPrefs.GetInt("saveBlock" + saveNum);
        else
            playerBlock = PlayerPrefs.GetInt("playerBlock" + saveNum);
            
		spawningTerrain = true;
		
		//Check the last position
		getLastEndPosition();
		
		//This has no official entry in the save file, so we have to wait for the terrain manager to receive it BEFORE we continue.
		yield return typeof(WaitForEndOfFrame);
		
		
		// The closing ">" in the search keeps "<1>" from matching "<10>" or "</1>".
		var getNum = terrainContent.IndexOf("<"+playerBlock+">");

		if (getNum != -1){
			
			if (playerBlock != -1){
				// Loads a window of blocks around the player: block 5 loads 2 to 8, and block 0
				// loads 0 to 3. Negative numbers reaching the else branch are skipped inside
				// checkPreviousBlock.
				if (playerBlock > 0){
					for (int o = -3; o < 4; o++){
                        if (spawningTerrain)
							checkPreviousBlock(playerBlock+o);
                    }
				}else{
					for (int i = 0; i < 4; i++){
                        if (spawningTerrain)
							checkPreviousBlock(playerBlock+i);
                    }
				}
			}
			
		}else{
			// Turning this off stops any further checkPreviousBlock loads before getLatestBlock
			// resets the saved block.
			spawningTerrain = false;
			getLatestBlock();
		}
	}
	
	/// <summary>
	/// Before Main Awake function.
	/// </summary>
	public virtual void Awake (){	
		Debug.Log( Application.persistentDataPath);	
		myData = new UserData();
	}
	
	public virtual void addBlockSave (GameObject theBlock){
		newData = new UserData();
		newData.block = new DemoData();
		newData.block.x = theBlock.transform.position.x;
		newData.block.y = theBlock.transform.position.y;
		newData.block.z = theBlock.transform.position.z;
		newData.block.type = theBlock.name;
	}
	
	
	public virtual void CreateXML ( string lineInfo ) {
		// Each addition goes on its own line. Nothing reaches the disk until saveTerrainData runs.
		terrainContent = terrainContent+"\n"+lineInfo;
	}
	
	public virtual void LoadXML (){
		var testNum = PlayerPrefs.GetInt("currentBlock" + saveNum) - 1;
		string lastEndPosition = null;
		var getNum = terrainContent.IndexOf("<"+testNum+">");
		var getEnd = terrainContent.IndexOf("</"+testNum+">");
		var endLastBlock = "</"+testNum+">";
		if (getNum > -1)
			lastEndPosition = terrainContent.Substring(getNum,getEnd-getNum+endLastBlock.Length);
	}
	
	/// <summary>
	/// Loads the block at a specifide blockNumber
	/// </summary>
	/// <param name='blockNumber'>
	/// Block number.
	/// </param>
	public virtual void checkBlock(int blockNumber){
		//Check to see if a specific block is in the terrainContent
		string lastBlockContent = null;
		var getNum = terrainContent.IndexOf("<"+blockNumber+">");
		var getEnd = terrainContent.IndexOf("</"+blockNumber+">");
		var endLastBlock = "</"+blockNumber+">";
		// The text passed to loadBlock includes both tags. For "<3>ab</3>" at index 0, getEnd is
		// 5, and adding the closing tag's length of 4 gives all 9 characters. An opening tag with
		// no closing tag after it gives a negative length, and Substring throws.
		if (getNum != -1){
			//load it in
			lastBlockContent = terrainContent.Substring(getNum,getEnd-getNum+endLastBlock.Length);
			BroadcastMessage("loadBlock", lastBlockContent , SendMessageOptions.DontRequireReceiver);
		}else{//Generate a new block
			// Stores which block is being generated under the slot's currentBlock key before
			// requesting it.
			PlayerPrefs.SetInt("currentBlock" + saveNum, blockNumber);
			BroadcastMessage("spawnNewBlock",blockNumber, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void checkPreviousBlock(int blockNumber){
		//Check to see if a specific block is in the terrainContent
		if (spawningTerrain){
			if (blockNumber >= 0){
				string lastBlockContent = null;
				var getNum = terrainContent.IndexOf("<"+blockNumber+">");
				var getEnd = terrainContent.IndexOf("</"+blockNumber+">");
				var endLastBlock = "</"+blockNumber+">";
				if (getNum != -1){
					//load it in
					lastBlockContent = terrainContent.Substring(getNum,getEnd-getNum+endLastBlock.Length);
					BroadcastMessage("loadBlock", lastBlockContent , SendMessageOptions.DontRequireReceiver);
				}else{
					print ("ERROR, NO PREVIOUS BLOCK WAS FOUND.");
				}
			}
		}
	}
	
	public virtual void getLatestBlock(){
		bool testAll = true;
		var savePos = 0;
		var blockContent = terrainContent;
		// Scans 0, 1, 2 and onwards until an index has no opening tag. With blocks 0 to 9 stored,
		// i stops at 10 and the player block becomes 6; with fewer than four blocks it is clamped
		// to 0. Both save keys are set, so the rerun of Start finds the block whichever game mode
		// is active.
		for (var i = 0; testAll; i++){
			
			var checkLoc = blockContent.IndexOf("<"+i+">");
			print (i);
			if (checkLoc == -1){
				testAll = false;
				savePos = i-4;
				if (savePos < 0)
					savePos = 0;
				
				PlayerPrefs.SetInt("saveBlock" + saveNum, savePos);
				PlayerPrefs.SetInt("playerBlock" + saveNum,savePos);
				StartCoroutine_Auto(Start());
				break;
			}
			
		}
	}
	
	public virtual void OnApplicationQuit(){
	}
	
	public virtual void OnApplicationPause(){
	}
	
	/// <summary>
	/// Saves the terrain and the checkpoint before the prophecy scene replaces the current one.
	/// </summary>
	public virtual void doProphecySave(){
		saveTerrainData(true);
		Application.LoadLevel("prophecy");
	}
	
	public virtual void saveTerrainData(bool savePos){
		
		//Update Distance traveled for leaderboards;
		var inventoryComponent = GameObject.Find("GUI/Inventory").GetComponent(typeof(inventoryManager));
		inventoryManager inventoryCode = (inventoryManager)inventoryComponent;
		var distanceTraveled = inventoryCode.getDistanceTraveled();
		var achievementManager = GameObject.Find("achievementManager");
        if(achievementManager != null)
			achievementManager.SendMessage("updateDistanceLeaderboard", distanceTraveled);
		if(savePos){
			var gameMode = PlayerPrefs.GetInt("gameMode"+saveNum);
			// In mode 1, the live position and block become the checkpoint that Start and
			// playerLocation read back next time.
			if (gameMode == 1){
				PlayerPrefs.SetFloat("saveX"+saveNum,PlayerPrefs.GetFloat("playerX"+saveNum));
				PlayerPrefs.SetFloat("saveY"+saveNum,PlayerPrefs.GetFloat("playerY"+saveNum));
				PlayerPrefs.SetInt("saveBlock"+saveNum,PlayerPrefs.GetInt("playerBlock"+saveNum));
			}
		}
		StreamWriter sr = null;
		string path = _FileLocation + "/" + _FileName;
    	FileInfo theInfo = new FileInfo(path);
    	// The old file is deleted and rewritten in full from terrainContent, so anything missing
    	// from the string is gone.
    	if (!theInfo.Exists)      
        	sr = theInfo.CreateText();
    	else{
        	theInfo.Delete();
        	sr = theInfo.CreateText();
    	}
   		sr.Write(terrainContent);
    	sr.Close();
	}
	
	public virtual void getLastEndPosition (){
		var blockContent = terrainContent;
		string lastEndPosition = null;
		var getNum = blockContent.IndexOf("<lastEndPosition>");
		var getEnd = blockContent.IndexOf("</lastEndPosition>");
		var endLastBlock = "</lastEndPosition>";
		// Only the first entry is read. For "<x>12.5</x>", the start is 3 characters past "<x>"
		// and the length is 7-0-3=4, giving "12.5". Without an entry, the default start (111.5, 0,
		// 0) is broadcast.
		if (getNum != -1){
			lastEndPosition = blockContent.Substring(getNum,getEnd-getNum+endLastBlock.Length);
			
			var getXPos = lastEndPosition.IndexOf("<x>");
			var getEndXPos = lastEndPosition.IndexOf("</x>");
			var stringXPos = lastEndPosition.Substring(getXPos + 3,getEndXPos - getXPos -3);
	    	var lastX = UnityScript.Lang.UnityBuiltins.parseFloat(stringXPos);
			
			var getYPos = lastEndPosition.IndexOf("<y>");
			var getEndYPos = lastEndPosition.IndexOf("</y>");
			var stringYPos = lastEndPosition.Substring(getYPos + 3,getEndYPos - getYPos -3);
	    	var lastY = UnityScript.Lang.UnityBuiltins.parseFloat(stringYPos);
			
			BroadcastMessage("receiveLastEndPosition", new Vector3(lastX,lastY,0));
		}else{
			BroadcastMessage("receiveLastEndPosition", new Vector3(111.5f,0,0));
		}
	}
	
	public virtual void replaceLastPos(Vector3 newPos){
		print ("LAST POS SHOULD HAVE BEEN REPLACED");
		var tagName = "lastEndPosition";
		// Removes up to ten old lastEndPosition entries, including the following character (the
		// newline) where there is one, before appending exactly one fresh entry at the end.
		for(var i = 0; i < 10; i++){
			var blockContent = terrainContent;
			var getNum = blockContent.IndexOf("<"+tagName+">");
			if (getNum == -1){
				i = 10;
			}else{
				var endLastBlock = "</"+tagName+">";
				var getEnd = blockContent.IndexOf("</"+tagName+">");
				var start = getNum;
				var rep = getEnd-getNum+endLastBlock.Length;
				blockContent = blockContent.Replace(blockContent.Substring(start,System.Math.Min(rep+1,blockContent.Length-start)),string.Empty);
				blockContent = blockContent.Replace("\n\n","\n");
				terrainContent = blockContent;
			}
		}
		// The new entry uses the same <x>/<y> layout that getLastEndPosition parses.
		terrainContent = terrainContent+"\n"+"<"+tagName+">"+"<x>"+newPos.x+"</x>"+
		"<y>"+newPos.y+"</y>"+"</"+tagName+">";
	}
}
