using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Caches image bytes on disk under the app's persistent data path. Each file is named by hashing
/// its key, so a given URL always maps to the same file. cachedImages lists the known paths and is
/// filled at construction from the files already on disk.
/// </summary>
public class TextureCache {

	
	private ArrayList cachedImages;
    private SDCard sdCard;

	private string directoryPath;


	public TextureCache()
	{
        sdCard = new SDCard();

		string path = sdCard.getExternalPath();
        string dirPath = "GammaSlots/Images";
		
		directoryPath = path + "/" + dirPath;

		tryReadExternalData();

	}//end void

	
	public bool saveExternalData(string filename, byte[] data)
	{
		// Hashing turns any URL into a fixed file name, and GetFromCache must hash in the same way
		// to find the file.
		filename = SlotsSecurity.hash256(filename);
				
		if(sdCard.isExternalStorageAvailable())
		{
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

			File.WriteAllBytes(directoryPath + "/" + filename, data);
			
			if(cachedImages == null)
			{
				cachedImages = new ArrayList();
			}
			
            // Saving the same name twice adds the same path to the list a second time.
            cachedImages.Add(directoryPath + "/" + filename);
            
			return true;
		}
		
		
		return false;
	}//end void
	

	/// <summary>
	/// This returns false in every case. Its effect is to fill cachedImages, and only when the
	/// directory already exists.
	/// </summary>
	public bool tryReadExternalData()
	{
        if (sdCard.isExternalStorageAvailable())
        {
			if (Directory.Exists(directoryPath))
			{
	            cachedImages = new ArrayList(Directory.GetFiles(directoryPath));
			}
			
		}
		
		return false;
	}//end void
	

	public Texture2D GetFromCache(string iconUrl)
	{
		string filename = SlotsSecurity.hash256(iconUrl);

		Texture2D resultTexture = null;
		
		// A hit requires the path to be in the list and the file to still be on disk; otherwise
		// the method returns null.
		if(cachedImages != null && cachedImages.Contains(directoryPath + "/" + filename) && File.Exists(directoryPath + "/" + filename))
		{// Load File From Cache
			byte[] bytes = File.ReadAllBytes(directoryPath + "/" + filename);
			// The 1×1 size is replaced by the decoded image's own size when LoadImage succeeds.
			resultTexture = new Texture2D(1,1);
			resultTexture.LoadImage(bytes);
		}
		
		return resultTexture;
		
	}//end void

}//end class
