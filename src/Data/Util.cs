/*
 * Helpers for connectivity checks and for trimming user input to alphanumeric text. The
 * connectivity check resolves an INetworkConnection implementation at runtime through the
 * Xamarin.Forms DependencyService.
 */
using System;
using Xamarin.Forms;

namespace BillApp.Data
{
    public class Util
    {
        public Boolean CheckInternetConnection()
        {
            try {
                var networkConnection = DependencyService.Get<INetworkConnection>();
                // Runs the check first so the IsConnected value read next reflects it.
                networkConnection.CheckNetworkConnection();
                var isConnected = networkConnection.IsConnected;
                if (isConnected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            } catch(Exception er) {
                // Any exception while resolving or checking is reported as not connected.
                return false;
            }
        }
		public string ValidateOnlyAlphNum(string data, int len,string Type)
		{
			if(data.ToString() != ""){
				var result = data.ToString();
				var pattern = "";
				if(Type == "C"){
					// Type "C" also allows spaces; other types allow letters and digits only.
					pattern = "^[a-zA-Z0-9 ]{0,"+len+"}$";				
				}else{
					pattern = "^[a-zA-Z0-9]{0,"+len+"}$";
				}
				if (System.Text.RegularExpressions.Regex.Match(result,pattern).ToString() == "")                      
				{
				// Drops only one trailing character: with len 3, "ab1!" becomes "ab1", but "a!b"
				// becomes "a!" and is still invalid.
				result= result.Remove(result.Length - 1);
				}
				return result;
			}else{
				return "";
			}
		}
    }
}
