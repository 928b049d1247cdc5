/*
 * Downloads an XML file from a configurable base URL and deserializes it into an array. One
 * scene-wide component, found or created on first access, hosts the coroutine. Call Init first to
 * change the base address; loading is asynchronous, so the caller's array is filled only after the
 * request completes.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace FenbeNia
{
	
	public class XMLDownloader : MonoBehaviour {
		private static XMLDownloader instance;
		
		private string url = "http://data-files.example/shop/xml/"; 
		
		public static XMLDownloader Instance
		{
			get{
				if(instance == null)
				{
					instance = FindObjectOfType(typeof(XMLDownloader)) as XMLDownloader;
					
					if(instance == null)
						instance = new GameObject(typeof(XMLDownloader).Name).AddComponent<XMLDownloader>();
				}
				
				return instance;
			}
		}

		public static void Init(string url)
		{
			XMLDownloader.Instance.url = url;
		}
		
		public static void LoadFromWWW<T>(T[] table, string fileName) {
			Instance.StartCoroutine(_LoadFromWWW(table, fileName));
		}
		
		private static IEnumerator _LoadFromWWW<T>(T[] table, string fileName)
		{
			WWW www = new WWW(Instance.url + fileName + ".xml");
			yield return www;
			
			if(www.error == null && www.bytes != null)
			{
				Stream stream = new MemoryStream(www.bytes);
				XmlSerializer ser = new XmlSerializer(typeof(T[]));
				T[] t = (T[])ser.Deserialize(stream);
				// Copies from index 0, so the caller's array must be at least as long as the
				// downloaded one.
				t.CopyTo(table, 0);
				print(fileName + " downloaded.");				
			}
			else {
				print("download failed.");
			}
			
			www.Dispose();			
		}
	}
}
