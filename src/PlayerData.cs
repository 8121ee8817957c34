/*
 * Holds the player's progress (coins, flags, high scores, unlocks, upgrade levels and ghost
 * choices) in static fields that the rest of the game reads directly, with most setters also
 * writing a matching PlayerPrefs key. LoadLocalData must run first, because it allocates every
 * array that the setters and exporters index into. For cloud sync, GetAndroidData packs the fields
 * and the ghost files into one BinaryFormatter blob, and ParseAndroidData unpacks such a blob back
 * into the fields, PlayerPrefs and ghost files. UploadLocalData instead pushes the fields as
 * separate iCloud key-value entries, with arrays turned into bytes by the converter helpers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

// This holds local data
public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// Six entries after LoadLocalData, one per level, indexed by level in SetHighscoreDistance.
    /// </summary>
    public static int[] highscoreLevel;
    /// <summary>
    /// Fourteen entries after LoadLocalData, and index 0 is forced true there.
    /// </summary>
    public static bool[] unlockedVehicle;
    /// <summary>
    /// One row of five values per vehicle, in the order Engine, Suspension, Wheel, WheelDrive, Gas.
    /// LoadLocalData leaves rows null for locked vehicles.
    /// </summary>
    public static int[][] upgradeLevel; // variable base upgrades
    public static bool[] unlockedLevel;
    public static int[] currentEnemy;
    /// <summary>
    /// A negative entry marks a slot with no ghost. LoadLocalData defaults every slot to -1, and
    /// the ghost file loops act only on entries of zero or more.
    /// </summary>
    public static int[] currentGhost;
    /// <summary>
    /// Raw ghost bytes per slot, filled by SavePlayerGhost; the cloud blob reads the ghost files
    /// instead of this array.
    /// </summary>
    public static byte[][] ghostData;

    public static int coins;
    public static bool facebookLike;
    public static bool twitterFollow;
    public static bool adRemoved;
    public static int coinMultiplier;

    public static bool[] unlockedCharacter;

    /// <summary>
    /// Builds an AndroidData snapshot and returns it as BinaryFormatter bytes that ParseAndroidData
    /// can read back. The snapshot shares the live arrays rather than copies, and the fixed 14 and
    /// 6 loop bounds assume the array sizes set by LoadLocalData.
    /// </summary>
    public static byte[] GetAndroidData()
    {
        Debug.Log("Save Android Data");

        AndroidData cloudData = new AndroidData
        {
            highscoreLevel = highscoreLevel,
            unlockedVehicle = unlockedVehicle,
            unlockedLevel = unlockedLevel,
            // Vehicles
            currentEnemy = currentEnemy,
            currentGhost = currentGhost,

            // Coins & Others
            coins = coins,
            facebookLike = facebookLike,
            twitterFollow = twitterFollow,
            adRemoved = adRemoved,

            upgradeLevel = upgradeLevel,
            coinMultiplier = coinMultiplier,

            unlockedCharacter = unlockedCharacter
        };

        for (int i = 0; i < currentGhost.Length; i++)
        {
            Debug.Log("Saving CurrentGhost #" + i + " : " + currentGhost[i]);
        }

        for (int i = 0; i < 14; i++)
        {
            if (unlockedVehicle[i])
            {
                // Reads all five entries, so each unlocked vehicle needs a full row here.
                Debug.Log("Save Stats " + i + " : [" + upgradeLevel[i][0] + "] [" + upgradeLevel[i][1] + "] [" + upgradeLevel[i][2] + "] [" + upgradeLevel[i][3] + "] [" + upgradeLevel[i][4] + "]");
            }
        }

        // Slots whose ghost entry is negative stay null in the blob.
        cloudData.ghostData = new Ghost.GhostingData[6];

        for (int i = 0; i < 6; i++)
        {
            if (cloudData.currentGhost[i] >= 0)
            {
                Debug.Log("Loading to be uploaded Ghost Data : " + i);
                BinaryFormatter ghostFormatter = new BinaryFormatter();
                // Reads the same path that SavePlayerGhost writes, so that file must hold a
                // BinaryFormatter-serialized GhostingData. If it holds another type, the `as` cast
                // below gives null.
                FileStream file = File.Open(Application.persistentDataPath + "/ghost" + i + ".txt", FileMode.Open);
                Ghost.GhostingData ghost = ghostFormatter.Deserialize(file) as Ghost.GhostingData;
                file.Close();
                cloudData.ghostData[i] = ghost;
            }
        }

        Debug.Log("Serializing Android Data");
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, cloudData);
        byte[] allData = ms.ToArray();

        Debug.Log("Android Data Ready");
        return allData;
    }

    /// <summary>
    /// Expects bytes produced by GetAndroidData. Each value is passed through the same setters the
    /// game uses, so memory and PlayerPrefs are updated together. The three flags are only ever
    /// turned on here; a false value from the cloud leaves a local true in place.
    /// </summary>
    public static void ParseAndroidData(byte[] incomingData)
    {
        Debug.Log("Deserialize Data");
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream(incomingData);
        AndroidData cloudData = bf.Deserialize(ms) as AndroidData;

        // Goes through SetCoins, so a cloud balance of 1000000 or more also unlocks the
        // millionaire achievement.
        SetCoins(cloudData.coins);
        SetCoinMultiplier(cloudData.coinMultiplier);

        if (cloudData.facebookLike == true)
        {
            SetFacebookLike();
        }

        if (cloudData.twitterFollow == true)
        {
            SetTwitterFollow();
        }

        if (cloudData.adRemoved == true)
        {
            SetAdRemoved();
        }

        // Each Update call below replaces the in-memory array with the incoming one, but writes
        // PlayerPrefs only for true or non-negative entries. For example, an incoming ghost entry
        // of -1 makes memory say -1 while the VehicleGhost key keeps its old value.
        UpdateHighscoreLevel(cloudData.highscoreLevel);
        UpdateUnlockedLevel(cloudData.unlockedLevel);
        UpdateUnlockedVehicle(cloudData.unlockedVehicle);
        UpdateCurrentEnemy(cloudData.currentEnemy);
        UpdateCurrentGhost(cloudData.currentGhost);

        for (int i = 0; i < cloudData.currentGhost.Length; i++)
        {
            Debug.Log("Loading CurrentGhost #" + i + " : " + cloudData.currentGhost[i] + " | PData : " + PlayerData.currentGhost[i]);
        }

        UpdateUnlockedCharacter(cloudData.unlockedCharacter);

        // Only unlocked vehicles get rows. UpdateUpgradeLevel creates a missing row, so a vehicle
        // unlocked in the cloud but not locally still gets its stats.
        for (int x = 0; x < cloudData.unlockedVehicle.Length; x++)
        {
            if (cloudData.unlockedVehicle[x])
            {
                Debug.Log("Load Stats " + x + " : [" + cloudData.upgradeLevel[x][0] + "] [" + cloudData.upgradeLevel[x][1] + "] [" + cloudData.upgradeLevel[x][2] + "] [" + cloudData.upgradeLevel[x][3] + "] [" + cloudData.upgradeLevel[x][4] + "]");
                UpdateUpgradeLevel(x, cloudData.upgradeLevel[x]);
            }
        }

        for (int i = 0; i < 6; i++)
        {
            Debug.Log("Load GhostData " + i + " : " + cloudData.currentGhost[i]);
            if (cloudData.currentGhost[i] >= 0)
            {
                BinaryFormatter bf2 = new BinaryFormatter();
                // File.Create overwrites any existing ghost file for this slot with the downloaded
                // ghost.
                FileStream file = File.Create(Application.persistentDataPath + "/ghost" + i + ".txt");
                bf2.Serialize(file, cloudData.ghostData[i]);
                file.Close();
                Debug.Log("Saving Ghostdata : " + i);
            }
        }
        Debug.Log("Finished Parsing Data");
    }

    /// <summary>
    /// Fills every static field from PlayerPrefs, using 0 when a key is missing except the ghost
    /// slots, which default to -1. It allocates all the arrays the other methods index, then sets
    /// Database.dataLoaded as its last step.
    /// </summary>
    public static void LoadLocalData()
    {

        Debug.Log("PlayerData LOADED");
        // Coins & Others
        coins = PlayerPrefs.GetInt("Cash", 0);
        facebookLike = PlayerPrefs.GetInt("LikedFacebook", 0) == 1;
        twitterFollow = PlayerPrefs.GetInt("FollowedTwitter", 0) == 1;
        adRemoved = PlayerPrefs.GetInt("AdRemoved", 0) == 1;
        coinMultiplier = PlayerPrefs.GetInt("CoinMultiplier", 0);

        highscoreLevel = new int[6];
        for (int i = 0; i < 6; i++)
        {
            highscoreLevel[i] = PlayerPrefs.GetInt("Distance" + i, 0);
        }
        Debug.Log("Local Data Highscore : " + highscoreLevel.Length);

        unlockedVehicle = new bool[14];
        for (int i = 0; i < 14; i++)
        {
            unlockedVehicle[i] = PlayerPrefs.GetInt("Unlocked" + i, 0) == 1;
            // The first vehicle is always unlocked, whatever is stored; the same rule is applied
            // to levels and characters below.
            if (i == 0)
            {
                unlockedVehicle[i] = true;
            }
        }

        unlockedLevel = new bool[6];
        for (int i = 0; i < 6; i++)
        {
            unlockedLevel[i] = PlayerPrefs.GetInt("LevelUnlocked" + i, 0) == 1;
            if (i == 0)
            {
                unlockedLevel[i] = true;
            }
        }

        // Vehicles
        currentEnemy = new int[6];
        for (int i = 0; i < 6; i++)
        {
            currentEnemy[i] = PlayerPrefs.GetInt("GhostEnemy" + i, 0);
        }
        currentGhost = new int[6];
        for (int i = 0; i < 6; i++)
        {
            currentGhost[i] = PlayerPrefs.GetInt("VehicleGhost" + i, -1);
        }

        unlockedCharacter = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            unlockedCharacter[i] = PlayerPrefs.GetInt("CharacterUnlocked" + i, 0) == 1;
            if (i == 0)
            {
                unlockedCharacter[i] = true;
            }
        }



        // Allocated with six empty slots; SavePlayerGhost fills them.
        ghostData = new byte[6][];

        // Rows are read only for unlocked vehicles, so any code reading upgradeLevel for a locked
        // vehicle meets a null row until UpdateUpgradeLevel creates one.
        upgradeLevel = new int[14][];
        for (int z = 0; z < 14; z++)
        {
            if (unlockedVehicle[z])
            {
                int[] tempInt = new int[5];
                tempInt[0] = PlayerPrefs.GetInt("Engine" + z, 0);
                tempInt[1] = PlayerPrefs.GetInt("Suspension" + z, 0);
                tempInt[2] = PlayerPrefs.GetInt("Wheel" + z, 0);
                tempInt[3] = PlayerPrefs.GetInt("WheelDrive" + z, 0);
                tempInt[4] = PlayerPrefs.GetInt("Gas" + z, 0);
                upgradeLevel[z] = tempInt;
                Debug.Log("Upgrade Load : " + tempInt);
            }
        }

        Database.dataLoaded = true;
    }

    /// <summary>
    /// Writes to iCloud key-value storage. Scalars go as floats, with the flags as 1 or 0, and
    /// arrays go as byte data from the converters below. Upgrade rows use one key per unlocked
    /// vehicle, for example "upgradeLevel3" for vehicle 3.
    /// </summary>
    public static void UploadLocalData()
    {
        Debug.Log("Upload Local Data");
        ISN_Singleton<iCloudManager>.instance.setFloat("coins", coins);
        ISN_Singleton<iCloudManager>.instance.setFloat("facebookLike", (facebookLike ? 1f : 0f));
        ISN_Singleton<iCloudManager>.instance.setFloat("twitterFollow", (twitterFollow ? 1f : 0f));
        ISN_Singleton<iCloudManager>.instance.setFloat("adRemoved", (adRemoved ? 1f : 0f));
        ISN_Singleton<iCloudManager>.instance.setFloat("coinMultiplier", coinMultiplier);

        ISN_Singleton<iCloudManager>.instance.setData("highscoreLevel", IntArrayToByteArray(PlayerData.highscoreLevel));
        ISN_Singleton<iCloudManager>.instance.setData("unlockedVehicle", BoolArrayToByteArray(PlayerData.unlockedVehicle));
        ISN_Singleton<iCloudManager>.instance.setData("unlockedLevel", BoolArrayToByteArray(PlayerData.unlockedLevel));

        ISN_Singleton<iCloudManager>.instance.setData("currentEnemy", IntArrayToByteArray(PlayerData.currentEnemy));
        ISN_Singleton<iCloudManager>.instance.setData("currentGhost", IntArrayToByteArray(PlayerData.currentGhost));

        for (int i = 0; i < 14; i++)
        {
            if (unlockedVehicle[i])
            {
                ISN_Singleton<iCloudManager>.instance.setData("upgradeLevel" + i, IntArrayToByteArray(PlayerData.upgradeLevel[i]));
            }
        }

    }

    /// <summary>
    /// Reverses IntArrayToByteArray, taking four bytes per int. For example, 8 bytes give 2 ints; a
    /// length that is not a multiple of 4 makes the last read fail instead of dropping the leftover
    /// bytes.
    /// </summary>
    public static int[] ByteArrayToIntArray(byte[] byteArray)
    {
        Debug.Log("Byte Array N : " + byteArray.Length);
        Debug.Log("intArray Array N : " + (byteArray.Length / 4));

        int[] intArray = new int[byteArray.Length / 4];
        for (int i = 0; i < byteArray.Length; i += 4)
        {
            intArray[i / 4] = BitConverter.ToInt32(byteArray, i);
            Debug.Log("Int Array [" + (i / 4) + "] : " + intArray[i / 4]);
        }
        return intArray;
    }

    /// <summary>
    /// Packs each int into four bytes in the machine's byte order. On a little-endian device, [1,
    /// 256] becomes 01 00 00 00 00 01 00 00, so the bytes read back correctly only on a device with
    /// the same byte order.
    /// </summary>
    public static byte[] IntArrayToByteArray(int[] intArray)
    {
        var byteArray = new byte[intArray.Length * 4];
        for (int i = 0; i < intArray.Length; i++)
        {
            Array.Copy(BitConverter.GetBytes(intArray[i]), 0, byteArray, i * 4, 4);
        }
        Debug.Log("Byte Array N : " + byteArray.Length);
        Debug.Log("intArray Array N : " + intArray.Length);

        return byteArray;
    }

    public static byte[] BoolArrayToByteArray(bool[] boolArray)
    {
        // Maps true to 1 and false to 0, one byte per entry.
        return Array.ConvertAll<bool, byte>(boolArray, b => b ? (byte)1 : (byte)0);
    }

    public static bool[] ByteArrayToBoolArray(byte[] byteArray)
    {
        bool[] boolArray = new bool[byteArray.Length];
        for (int i = 0; i < byteArray.Length; i++)
        {
            // BitConverter.ToBoolean treats any non-zero byte as true, not only 1.
            boolArray[i] = BitConverter.ToBoolean(byteArray, i);
            Debug.Log("Bool Array [" + i + "] : " + boolArray[i]);
        }
        return boolArray;
    }

    public static int GetCoins()
    {
        return coins;
    }

    /// <summary>
    /// Stores the value as given, with no clamping. The achievement call repeats on every save at
    /// or above 1000000, not just the first time the balance crosses it.
    /// </summary>
    public static void SetCoins(int coin)
    {
        coins = coin;
        PlayerPrefs.SetInt("Cash", coin);
        if (coin >= 1000000)
        {
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievement("achievement_the_millionaire");
        }
    }

    public static void SetFacebookLike()
    {
        facebookLike = true;
        PlayerPrefs.SetInt("LikedFacebook", 1);
    }

    public static void SetCoinMultiplier(int value)
    {
        coinMultiplier = value;
        PlayerPrefs.SetInt("CoinMultiplier", value);
    }

    public static void SetTwitterFollow()
    {
        twitterFollow = true;
        PlayerPrefs.SetInt("FollowedTwitter", 1);
    }

    /// <summary>
    /// Also sets the flag on Database, so that copy and this class change together.
    /// </summary>
    public static void SetAdRemoved()
    {
        Database.adRemoved = true;
        adRemoved = true;
        PlayerPrefs.SetInt("AdRemoved", 1);
    }

    /// <summary>
    /// The level index must be below the highscoreLevel length, which is 6 after LoadLocalData. The
    /// score is stored and sent without checking whether it beats the old one.
    /// </summary>
    public static void SetHighscoreDistance(int level, int distance)
    {
        highscoreLevel[level] = distance;
        PlayerPrefs.SetInt("Distance" + level, distance);
        AndroidGameCenterManager.instance.SendScore(level, distance);
    }

    /// <summary>
    /// Same as the int[] overload, but first decodes four bytes per level. A negative entry is kept
    /// in memory but not written to PlayerPrefs.
    /// </summary>
    public static void UpdateHighscoreLevel(byte[] byteArray)
    {
        int[] intArr = ByteArrayToIntArray(byteArray);
        highscoreLevel = intArr;

        for (int i = 0; i < intArr.Length; i++)
        {
            if (intArr[i] >= 0)
            {
                PlayerPrefs.SetInt("Distance" + i, intArr[i]);
            }
        }
    }
    public static void UpdateHighscoreLevel(int[] intArray)
    {
        highscoreLevel = intArray;

        for (int i = 0; i < intArray.Length; i++)
        {
            if (intArray[i] >= 0)
            {
                PlayerPrefs.SetInt("Distance" + i, intArray[i]);
            }
        }
    }

    /// <summary>
    /// Decodes one byte per vehicle. Only true entries are written to PlayerPrefs, so an unlock
    /// already saved locally is never cleared by this call.
    /// </summary>
    public static void UpdateUnlockedVehicle(byte[] byteArray)
    {
        bool[] boolArr = ByteArrayToBoolArray(byteArray);
        unlockedVehicle = boolArr;

        for (int i = 0; i < boolArr.Length; i++)
        {
            if (boolArr[i])
            {
                PlayerPrefs.SetInt("Unlocked" + i, 1);
            }
        }
    }
    public static void UpdateUnlockedVehicle(bool[] boolArray)
    {
        unlockedVehicle = boolArray;

        for (int i = 0; i < boolArray.Length; i++)
        {
            if (boolArray[i])
            {
                PlayerPrefs.SetInt("Unlocked" + i, 1);
            }
        }
    }

    public static void UpdateUnlockedLevel(byte[] byteArray)
    {
        bool[] boolArr = ByteArrayToBoolArray(byteArray);
        unlockedLevel = boolArr;

        for (int i = 0; i < boolArr.Length; i++)
        {
            Debug.Log("Level " + i + " Unlocked : " + boolArr[i]);
            if (boolArr[i])
            {
                PlayerPrefs.SetInt("LevelUnlocked" + i, 1);
            }
        }
    }
    public static void UpdateUnlockedLevel(bool[] boolArray)
    {
        unlockedLevel = boolArray;

        for (int i = 0; i < boolArray.Length; i++)
        {
            Debug.Log("Level " + i + " Unlocked : " + boolArray[i]);
            if (boolArray[i])
            {
                PlayerPrefs.SetInt("LevelUnlocked" + i, 1);
            }
        }
    }

    /// <summary>
    /// Writes unlocks only, so a saved character unlock is never cleared by this call.
    /// </summary>
    public static void UpdateUnlockedCharacter(bool[] boolArray)
    {
        unlockedCharacter = boolArray;

        for (int i = 0; i < boolArray.Length; i++)
        {
            Debug.Log("Level " + i + " Unlocked : " + boolArray[i]);
            if (boolArray[i])
            {
                PlayerPrefs.SetInt("CharacterUnlocked" + i, 1);
            }
        }
    }

    public static void UpdateCurrentEnemy(byte[] byteArray)
    {
        int[] intArr = ByteArrayToIntArray(byteArray);
        currentEnemy = intArr;

        for (int i = 0; i < intArr.Length; i++)
        {
            if (intArr[i] >= 0)
            {
                PlayerPrefs.SetInt("GhostEnemy" + i, intArr[i]);
            }
        }
    }

    public static void UpdateCurrentEnemy(int[] intArray)
    {
        currentEnemy = intArray;

        for (int i = 0; i < intArray.Length; i++)
        {
            if (intArray[i] >= 0)
            {
                PlayerPrefs.SetInt("GhostEnemy" + i, intArray[i]);
            }
        }
    }

    /// <summary>
    /// Negative entries mean no ghost. They replace the in-memory value but leave the VehicleGhost
    /// key unchanged.
    /// </summary>
    public static void UpdateCurrentGhost(byte[] byteArray)
    {
        int[] intArr = ByteArrayToIntArray(byteArray);
        currentGhost = intArr;

        for (int i = 0; i < intArr.Length; i++)
        {
            if (intArr[i] >= 0)
            {
                PlayerPrefs.SetInt("VehicleGhost" + i, intArr[i]);
            }
        }
    }

    public static void UpdateCurrentGhost(int[] intArray)
    {
        currentGhost = intArray;

        for (int i = 0; i < intArray.Length; i++)
        {
            if (intArray[i] >= 0)
            {
                PlayerPrefs.SetInt("VehicleGhost" + i, intArray[i]);
            }
        }
    }

    /// <summary>
    /// Copies five decoded ints into an existing row, so the row at idx must already be allocated.
    /// The byte array needs at least 20 bytes.
    /// </summary>
    public static void UpdateUpgradeLevel(int idx, byte[] byteArray)
    {
        int[] intArray = ByteArrayToIntArray(byteArray);
        for (int i = 0; i < 5; i++)
        {
            upgradeLevel[idx][i] = intArray[i];
        }
        PlayerPrefs.SetInt("Engine" + idx, intArray[0]);
        PlayerPrefs.SetInt("Suspension" + idx, intArray[1]);
        PlayerPrefs.SetInt("Wheel" + idx, intArray[2]);
        PlayerPrefs.SetInt("WheelDrive" + idx, intArray[3]);
        PlayerPrefs.SetInt("Gas" + idx, intArray[4]);
    }

    /// <summary>
    /// Creates the row when the vehicle had none, for example a vehicle unlocked through
    /// ParseAndroidData. Copies only the first five values and writes each of them to its own
    /// PlayerPrefs key.
    /// </summary>
    public static void UpdateUpgradeLevel(int idx, int[] intArray)
    {
        if (upgradeLevel[idx] == null)
        {
            upgradeLevel[idx] = new int[5];
        }
        for (int i = 0; i < 5; i++)
        {
            upgradeLevel[idx][i] = intArray[i];
        }
        PlayerPrefs.SetInt("Engine" + idx, intArray[0]);
        PlayerPrefs.SetInt("Suspension" + idx, intArray[1]);
        PlayerPrefs.SetInt("Wheel" + idx, intArray[2]);
        PlayerPrefs.SetInt("WheelDrive" + idx, intArray[3]);
        PlayerPrefs.SetInt("Gas" + idx, intArray[4]);
    }

    public static void SetUnlockedVehicle(int index)
    {
        unlockedVehicle[index] = true;
        PlayerPrefs.SetInt("Unlocked" + index, 1);
    }

    public static void SetUnlockedLevel(int index)
    {
        unlockedLevel[index] = true;
        PlayerPrefs.SetInt("LevelUnlocked" + index, 1);
    }

    public static void SetCurrentEnemy(int index, int val)
    {
        currentEnemy[index] = val;
        PlayerPrefs.SetInt("GhostEnemy" + index, val);
    }

    /// <summary>
    /// Storing a negative value marks the slot as having no ghost, so GetAndroidData skips its
    /// file.
    /// </summary>
    public static void SetCurrentGhost(int index, int val)
    {
        currentGhost[index] = val;
        PlayerPrefs.SetInt("VehicleGhost" + index, val);
    }

    /// <summary>
    /// Changes only the in-memory row; no PlayerPrefs key is written here. The row at index must
    /// already exist.
    /// </summary>
    public static void SetUpgradeLevel(int index, int[] upgradeArray)
    {
        for (int i = 0; i < 5; i++)
        {
            upgradeLevel[index][i] = upgradeArray[i];
        }
    }

    /// <summary>
    /// Keeps the bytes in memory and writes them, unchanged, to the per-slot file that
    /// GetAndroidData later deserializes.
    /// </summary>
    public static void SavePlayerGhost(int levelIndex, byte[] ghostBytes)
    {
        ghostData[levelIndex] = ghostBytes;
        File.WriteAllBytes(Application.persistentDataPath + "/ghost" + levelIndex + ".txt", ghostBytes);
    }

    /// <summary>
    /// The snapshot that BinaryFormatter writes and reads for cloud sync. Its fields mirror the
    /// statics, except that ghosts are held as GhostingData objects instead of raw bytes.
    /// </summary>
    [Serializable]
    public class AndroidData
    {
        public int[] highscoreLevel;
        public bool[] unlockedVehicle;
        public bool[] unlockedLevel;
        public int[] currentEnemy;
        public int[] currentGhost;

        public int coins;
        public bool facebookLike;
        public bool twitterFollow;
        public bool adRemoved;

        public int coinMultiplier;

        public bool[] unlockedCharacter;

        public int[][] upgradeLevel;
        public Ghost.GhostingData[] ghostData;
    }

}
