/*
 * Saves and loads player data with BinaryFormatter, either as Base64 text in PlayerPrefs or as a
 * .dat file in Application.persistentDataPath; names are a fixed prefix plus userID. When
 * encrpytion is on, PlayerPrefs values are TripleDES-encrypted in ECB mode under an MD5-derived
 * key and stored under a hashed name, so saving and loading must use the same setting. Data takes
 * one of two shapes: a whole serialized object graph, or a name/value snapshot of a type's
 * properties that SetPlayerProperty writes back by position.
 */
#region using
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
#endregion using

namespace FenbeNia
{
    public class StorageManager : PrinoToSingletonGameObject<StorageManager>
    {
        #region [ Attribute ]
        public enum SaveData
        {
            All = 0,
            PDataBase,
            PData,
        }

        public int userID;
        [SerializeField]
        private const string inputString = "PLACEHOLDER_SECRET";
        public bool saving = true;
        public bool savePlayerPrefs = true;
        public bool saveBackupFile = true;

        public bool encrpytion = false;
        public bool deleteFile = false;
        #endregion [ Attribute ]

        #region [ Properties ]
        /// <summary>
        /// Names are prefix plus userID, e.g. userID 7 gives SaveData_Player7 and the file
        /// /SaveData_Player7.dat.
        /// </summary>
        private string saveDataPlayerBaseKeyName
        {
            get
            {
                return (keyNameBase + userID);
            }
        }
        private string saveDataPlayerKeyName
        {
            get
            {
                return (keyName + userID);
            }
        }
        private string saveDataPlayerFileName
        {
            get
            {
                return ("/" + keyName + userID + ".dat");
            }
        }
        #endregion [ Properties ]

        public const string keyNameBase = "SaveData_PlayerBase";
        public const string keyName = "SaveData_Player";

        #region PrinoToSingletonGameObject
        /// <summary>
        /// In debug builds, a set deleteFile removes both PlayerPrefs keys and both .dat files,
        /// then clears itself. In other builds userID is forced to 0, so every name ends in 0.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (Lumi.IsDebugBuild())
            {
                if (deleteFile)
                {
                    PlayerPrefs.DeleteKey(saveDataPlayerKeyName);
                    PlayerPrefs.DeleteKey(saveDataPlayerBaseKeyName);
                    PlayerPrefs.Save();
                    File.Delete(getDataPath() + saveDataPlayerFileName);
                    File.Delete(getDataPath() + "/" + saveDataPlayerBaseKeyName + ".dat");
                    deleteFile = false;
                    Debug.LogWarning("[ PrinoTo F/W Log ] File deleted.");
                }
            }
            else
            {
                userID = 0;
            }
        }

        // Use this for initialization
        private void Start()
        {
        }
        #endregion PrinoToSingletonGameobject

        #region [ Save|Load ]
         #region PlayerPrefs
        /// <summary>
        /// A non-null graph is serialized and stored at once. A null graph instead starts a
        /// coroutine that snapshots T's properties one per frame, so the value is written only
        /// after this method has returned.
        /// </summary>
        private void SavePlayerPrefs<T>(object graph, string key)
        {
            try
            {
                if (graph != null)
                {
                    MemoryStream memoryStream = StorageManager.SerializePlayerData(graph);
                    if (memoryStream == null)
                    {
                        Debug.LogError("stream is null.");
                        return;
                    }

                    // Encrypted values go through SetString, which saves under the hashed name;
                    // plain ones go under the key itself.
                    if (encrpytion) SetString(key, Convert.ToBase64String(memoryStream.GetBuffer()), GetSecret());
                    else
                    {
                        PlayerPrefs.SetString(key, Convert.ToBase64String(memoryStream.GetBuffer()));
                        PlayerPrefs.Save();
                    }

                    memoryStream.Dispose();
                }
                else
                {
                    StartCoroutine(GetPlayerProperty<T>(key));
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 저장 실패 : " + exception);
            }
        }

        /// <summary>
        /// isSingleton chooses whole-graph deserialization, which reports only success, over
        /// writing the snapshot back into T's properties; any failure, such as bad Base64 or
        /// decryption, returns false.
        /// </summary>
        private bool LoadPlayerPrefs<T>(bool isSingleton, string key)
        {
            try
            {
                string dataString = string.Empty;
                if (encrpytion) dataString = GetString(key, GetSecret());
                else dataString = PlayerPrefs.GetString(key);
                // Base64 decoding throws on malformed text, which lands in the catch.
                MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(dataString));
                bool result;
                if (isSingleton) result = StorageManager.DeserializePlayerData(memoryStream);
                else result = SetPlayerProperty<T>(memoryStream);

                memoryStream.Dispose();

                return result;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                // The second, prefixed log is skipped for the padding error that decrypting zero
                // bytes raises, as happens when no encrypted value was stored under the key.
                if (exception.Message != "Bad PKCS7 padding. Invalid length 0.")
                    Debug.LogError("데이터 불러오기 실패 : " + exception);

                return false;
            }
        }
        #endregion

        #region File
        /// <summary>
        /// FileMode.Create replaces any existing file; a null graph leaves an empty file and still
        /// returns true.
        /// </summary>
        public bool SaveFile(object graph)
        {
            string path = getDataPath() + saveDataPlayerFileName;

            try
            {
                using (FileStream fileStream = File.Open(path, FileMode.Create))
                {
                    if (graph != null)
                    {
                        StorageManager.SerializePlayerData(graph).WriteTo(fileStream);
                    }
                    fileStream.Close();
                }

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터파일 저장 실패 : " + exception);

                return false;
            }
        }

        /// <summary>
        /// Without isSingleton, the file is read as a PDataBase snapshot followed by a PData
        /// snapshot from the same stream, so they must have been written in that order; only the
        /// PData result is returned.
        /// </summary>
        public bool LoadFile(bool isSingleton)
        {
            string path = getDataPath() + saveDataPlayerFileName;
            if (!File.Exists(path))
            {
                Debug.LogError("[ PrinoTo F/W Log ] LoadFile() : PlayerFile not found.");

                return false;
            }

            try
            {
                Stream stream = File.Open(path, FileMode.Open);
                bool result;

                if (isSingleton) result = StorageManager.DeserializePlayerData(stream);
                else
                {
                    SetPlayerProperty<PDataBase>(stream);
                    result = SetPlayerProperty<PData>(stream);
                }
                stream.Close();

                return result;
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터파일 불러오기 실패 : " + exception);

                return false;
            }
        }
        #endregion
        #endregion [ Save|Load ]

        #region [ encrypt|decrypt ]
        /// <summary>
        /// 객체의 데이터를 Serialize ( 직렬화 )합니다.
        /// </summary>
        /// <param name="graph"></param>
        public static MemoryStream SerializePlayerData(object graph)
        {
            // Returns the stream positioned after the data, or null when serialization throws;
            // callers read it with GetBuffer or WriteTo, which ignore the position.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream serializationStream = new MemoryStream();
            try
            {
                formatter.Serialize(serializationStream, graph);
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 저장 실패 : " + exception);
                return null;
            }
            Debug.LogWarning("[ PrinoTo F/W Log ] saved " + graph);

            return serializationStream;
        }

        /// <summary>
        /// 객체의 데이터를 Deserialize ( 비직렬화 ) 합니다.
        /// </summary>
        /// <param name="serializationStream"></param>
        private static bool DeserializePlayerData(Stream serializationStream)
        {
            // The deserialized object is not kept; only whether the stream parsed is returned.
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Deserialize(serializationStream);
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 불러오기 실패 : " + exception);

                return false;
            }
            Debug.LogWarning("[ PrinoTo F/W Log ] loaded.");

            return true;
        }

        /// <summary>
        /// [ Test ] player_data 의 key_name 을 가진 데이터를 serialize 합니다.
        /// </summary>
        /// <param name="graph"></param>
        public static void SetSerializePData(object graph)
        {
            // Stores under the graph's ToString text, e.g. an object printing as PData uses key
            // PData; nothing is written if serialization fails.
            MemoryStream parsingObj = SerializePlayerData(graph);
            if (parsingObj == null)
                return;
            PlayerPrefs.SetString(graph.ToString(), Convert.ToBase64String(parsingObj.GetBuffer()));
        }

        /// <summary>
        /// [ Test ] player_data 의 key_name 을 가진 데이터를 deserialize 합니다.
        /// </summary>
        /// <param name="graph"></param>
        public static object GetSerializePData(object graph)
        {
            // graph is used only for its ToString key. The result is a new deserialized object, or
            // null if the value is missing or unreadable.
            string savedPdata = PlayerPrefs.GetString(graph.ToString());
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                graph = formatter.Deserialize(new MemoryStream(Convert.FromBase64String(savedPdata)));
                Debug.LogWarning("[ PrinoTo F/W Log ] loaded " + graph);
                return graph;
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 불러오기 실패 : " + exception);
                return null;
            }
        }

        // 커스텀 오브젝트의 데이터를 PlayerPrefs 에 저장합니다.
        // [ PlayerPrefs.SetString( getCustomObjectName(), Convert.ToBase64String( formatter.Serialize( stream, graph ) ) ); ]
        private IEnumerator GetPlayerProperty<T>(string key)
        {
            // Builds one row per property, with the name in column 0 and the value in column 1,
            // yielding a frame after each row; SetPlayerProperty expects exactly this layout and
            // order.
            float time = Time.time;

            BinaryFormatter formatter = new BinaryFormatter();
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
            object[,] propertyList = new object[properties.Length, 2];

            for (int i = 0; i < properties.Length; i++)
            {
                propertyList[i, 0] = properties[i].Name;
                propertyList[i, 1] = properties[i].GetValue(null, null);
                yield return null;
            }
            // The logged time spans the per-frame loop, so it grows with the property count.
            Debug.LogWarning("[ PrinoTo F/W Log ] GetPlayerProperty<" + typeof( T ).ToString() + ">() save time : " + ( Time.time - time ) + "sec.");

            MemoryStream serializationStream = new MemoryStream();
            try
            {
                formatter.Serialize(serializationStream, propertyList);
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 저장 실패 : " + exception);
                yield break;
            }
            if (serializationStream == null)
            {
                Debug.LogError("stream is null.");
                yield break;
            }

            if (encrpytion) SetString(key, Convert.ToBase64String(serializationStream.GetBuffer()), GetSecret());
            else
            {
                PlayerPrefs.SetString(key, Convert.ToBase64String(serializationStream.GetBuffer()));
                PlayerPrefs.Save();
            }
            serializationStream.Dispose();
            Debug.LogWarning("[ PrinoTo F/W Log ] saved " + typeof(T).ToString());
        }

        // PlayerPrefs 에 저장된 데이터를 커스텀 오브젝트(T) 에 로딩합니다.
        // [ object graph = formatter.Deserialize( new MemoryStream( Convert.FromBase64String( PlayerPrefs.GetString( getCustomObjectName() ) ) ) )
        private static bool SetPlayerProperty<T>(Stream serializationStream)
        {
            // Fails unless the saved row count equals T's property count. Rows are then matched by
            // position, and a property is set only if its name equals that row's name and it has a
            // public setter; otherwise it is left as is.
            BinaryFormatter formatter = new BinaryFormatter();
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
            object[,] propertyList;
            try
            {
                propertyList = formatter.Deserialize(serializationStream) as object[,];
                if (propertyList.GetLength(0) != properties.Length)
                {
                    Debug.LogError("데이터 불러오기 실패 : length error.");
                    return false;
                }

                int num = 0;
                foreach (PropertyInfo propertyInfo in properties)
                {
                    if (propertyInfo.Name == propertyList[num, 0] as string && propertyInfo.GetSetMethod() != null)
                        propertyInfo.SetValue(null, propertyList[num, 1], null);

                    ++num;
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("데이터 불러오기 실패 : " + exception);

                return false;
            }
            Debug.LogWarning("[ PrinoTo F/W Log ] loaded " + typeof(T).ToString());

            return true;
        }

        /// <summary>
        /// 암호화 키를 반환합니다. ( PlayerPrefs Encrypt/Decrypt Key )
        /// </summary>
        private static byte[] GetSecret()
        {
            // MD5 yields 16 bytes, which TripleDES takes as a two-part key.
            MD5 mD5 = new MD5CryptoServiceProvider();
            return mD5.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// The PlayerPrefs name is the MD5 of the key with its bytes decoded as UTF-8 text, and the
        /// value is the Base64 of the ciphertext; GetString repeats the same steps to find and
        /// decode it.
        /// </summary>
        private static void SetString(string _key, string _value, byte[] _secret)
        {

            MD5 md5 = MD5.Create();
            byte[] key_hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
            string hashKey = Encoding.UTF8.GetString(key_hash);
            byte[] data_byte = Encoding.UTF8.GetBytes(_value);

            TripleDES tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Key = _secret;
            // ECB uses no IV, so the decryptor in GetString needs only the same key and mode.
            tripleDes.Mode = CipherMode.ECB;
            ICryptoTransform transform = tripleDes.CreateEncryptor();
            byte[] data = transform.TransformFinalBlock(data_byte, 0, data_byte.Length);
            string trans_data = Convert.ToBase64String(data);
            PlayerPrefs.SetString(hashKey, trans_data);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// An absent entry gives zero bytes, and decryption then throws; callers catch this.
        /// </summary>
        private static string GetString(string _key, byte[] _secret)
        {
            MD5 md5 = MD5.Create();
            byte[] key_hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
            string hashKey = Encoding.UTF8.GetString(key_hash);

            string data = PlayerPrefs.GetString(hashKey);
            byte[] data_byte = Convert.FromBase64String(data);

            TripleDES tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Key = _secret;
            tripleDes.Mode = CipherMode.ECB;
            ICryptoTransform transform = tripleDes.CreateDecryptor();
            byte[] decrypt_data = transform.TransformFinalBlock(data_byte, 0, data_byte.Length);
            string str_decrypt = Encoding.UTF8.GetString(decrypt_data);
            Debug.Log("GetString hashKey: " + hashKey);
            return str_decrypt;
        }
        #endregion [ encrypt|decrypt ]

        #region [ Directory handling ]
        private static string getDataPath()
        {
            return Application.persistentDataPath;
        }
        #endregion [ Directory handling ]
    }
}
