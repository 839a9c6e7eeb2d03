/*
 * Holds three navigation strings, sub_nav, origin and result, all set through one constructor
 * whose arguments are optional.
 */
using UnityEngine;
using Midelio;
using DG.Tweening;

namespace Midelio {
public class NavEventInfo{

    public string sub_nav;
    public string origin;
    public string result;
    public NavEventInfo(string subnav = "", string origin="", string result = "")
    {
	
       this.sub_nav = subnav;
	   this.origin = origin;
	   this.result = result;
    }



    
}
}
