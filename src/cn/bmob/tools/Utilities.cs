/*
 * Static helpers for the SDK: the assembly version, null checks that throw BmobException, API base
 * URLs, empty and default value checks, and a dash-joined header string.
 */
using System;
using System.Reflection;
using UnityEngine;
using cn.bmob.exception;
using LitJson;

namespace cn.bmob.tools {
		internal class Utilities {
				 
				public static string Version() {
						// Reads the version of the assembly that holds this code, not the calling
						// game's.
						return Assembly.GetExecutingAssembly().GetName().Version.ToString();
				}
				
				public static void CheckNotNull(object obj,string throwMesg){
						if(obj==null){
								throw new BmobException(throwMesg);
						}
				}                           
						 
				public static string getNewBaseURL(){
						return "https://api2.bmob.cn/2";
				}

        public static string getBaseURL()
        {
            return "https://api2.bmob.cn/1";
        }
                //检查一个对象是否为空
                public static bool Empty(object obj){
						// Only null or an empty string counts as empty; whitespace strings and
						// other objects do not.
						return obj==null||obj is string && obj.Equals(string.Empty);
				}
				//获取一个值，如果为空的话就使用一个默认值
				public static T value<T>(T t,T mDefault){
						// For value types t is never null, so value(0, 5) returns 0.
						return t==null ? mDefault:t;
				}

                internal static string EndPointHead(string appkey, string longitude, string latitude, string packageName, string aid, string platform)
                {
                    // Parts are joined in order with '-' and no escaping; empty parts still keep
                    // their separators.
                    return appkey + "-" + longitude + "-" + latitude + "-" + packageName + "-" + aid + "-" + platform;
                }
    }
}
