/*
 * Static helpers for Unity code: formatting a time, shuffling arrays and lists, clearing a
 * transform's children, and creating objects or sprites from prefabs or Resources paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UtilitiesHelper :MonoBehaviour
{
    public static string GetFormatTime(DateTime time)
    {
        // Fields are not zero-padded, so 5 minutes appears as "5" before its unit character.
        return time.Year + "年" + time.Month + "月" + time.Day + "日" + time.Hour + "时" + time.Minute + "分" + time.Second + "秒";
    }

    ///<summary>
    ///随机不重复数组
    ///</summary>
    public static int[] RandomArray(int[] numbers)
    {
        // Shuffles a copy and leaves the input untouched. The int Range excludes its upper bound,
        // so r lies in [i, Length) and each position is swapped with itself or a later element.
        int[] newArray = numbers.Clone() as int[];

        for (int i = 0; i < newArray.Length; i++)
        {
            int tmp = newArray[i];
            int r = UnityEngine.Random.Range(i, newArray.Length);
            newArray[i] = newArray[r];
            newArray[r] = tmp;
        }

        return newArray;
    }
    public static float[] RandomArray(float[] numbers)
    {
        float[] newArray = numbers.Clone() as float[];

        for (int i = 0; i < newArray.Length; i++)
        {
            float tmp = newArray[i];
            // Same in-place shuffle as the int overload, applied to a copy of the float array.
            int r = UnityEngine.Random.Range(i, newArray.Length);
            newArray[i] = newArray[r];
            newArray[r] = tmp;
        }

        return newArray;
    }



    //打乱数组顺序
    public static List<T> RandomList<T>(List<T> inputList ,int num=0)
    {
        // Shuffles a copy from the back: pass i swaps a random index in [0, Count - i) into
        // position Count - 1 - i.
        List<T> originalList = new List<T>(inputList);
        System.Random r = new System.Random();
        for (int i = 0; i < originalList.Count; i++)
        {
            int j = r.Next(0, originalList.Count - i);
            T t = originalList[j];
            originalList[j] = originalList[originalList.Count - 1 - i];
            originalList[originalList.Count - 1 - i] = t;
        }
        // A num of 0 returns the whole shuffled list. A positive num keeps the first num items,
        // and a num larger than the count keeps them all; for example, 5 items with num 3 return 3
        // of them.
        if(num==0)
        {
            return originalList;
        }
        if(originalList.Count > num)
        {
            originalList = originalList.GetRange(0, num);
        }

        return originalList; //打乱后列表
    }

    public static void DestroyTransChild(Transform parent)
    {
        // Destroy only takes effect at the end of the frame, so childCount stays fixed during this
        // loop and every child is visited; the children are still present until then.
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    public static void LoadIconByRe(string name,Image image)
    {
        // Falls back to the default icon when no sprite has that name.
        if(Resources.Load(name, typeof(Sprite))!=null)
        {
            image.sprite = Instantiate((Sprite)Resources.Load(name, typeof(Sprite)));
        }
        else
        {
            image.sprite = Instantiate((Sprite)Resources.Load("Icons/AAADefault", typeof(Sprite)));
        }

    }


    //使用名称从Resource里加载
    public static GameObject CreateByRePrefab(string name,Transform trans)
    {
        // Loads by Resources path and instantiates under trans; the result of Resources.Load is
        // cast to GameObject.
        return Instantiate((GameObject)Resources.Load(name), trans);
    }


    public static GameObject CreateByRe(string name, Transform trans)
    {
        return Instantiate((GameObject)Resources.Load(name), trans);
    }

    public static GameObject CreateByRe(string name)
    {
        return Instantiate((GameObject)Resources.Load(name));
    }




    public static GameObject CreateByPrefab(GameObject a, Transform trans)
    {
        // Instantiates the prefab as a child of trans and returns the new object.
        return Instantiate(a ,trans);
    }



}
