/*
 * Holds a role's base animation list and defines names and wrap modes for base animations.
 * GetAniIndexByName maps a name to its position among the first twelve entries of aniName.
 * Serialization wraps the shared Animation list in an XYRoleBaseAni element. Copying and
 * comparison are handed to that list.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace OldDef
{
public class RoleBaseAni : RoleConfigBase{
	readonly Animation animations_=new Animation();
	public RoleBaseAni(){}
	/// <summary>
	/// Builds a deep copy: Animation's copy constructor creates a new AnimationData for each entry,
	/// so later edits to other do not show here.
	/// </summary>
	public RoleBaseAni(RoleBaseAni other){
		animations_=new Animation(other.animations);
	}

	public const int baseAniCount=12;

	public const int standard=0;
	public const int stand1=1;
	public const int stand2=2;
	public const int walkforward=3;
	public const int walkbackward=4;
	public const int runforward=5;
	public const int runbackward=6;
	public const int jump=7;
	public const int jumpfalling=8;
	public const int jumpland=9;
	public const int die=10;
	public const int injury=11;

	public static readonly string[] aniName=new string[]{
		"stand",
		"move",
		"back",
		"jump1",
		"jump2",
		"jump3",
		"wound",
		"bounce",
		"die",
		"die2",
		"stun",
		"ready",
		"move_half",
		"back_half",
		"att11",
		"att12",
		"att21",
		"att22",
		"att31",
		"att32",
		"att41",
		"att42",
		"sit1",
		"sit2",
		"sit3",
		"ride_move",
		"ride_back",
		"ride_stand",
		"ride_stand1",
		"ride_att1",
		"ride_att2",
		"ride_jump1",
		"ride_jump2",
		"ride_jump3",
		"ride_die",
		"ride_wound",
		"ride_ready",
		"ride_bounce",
		"ride_stun",
		"ride_die2"
	};

	/// <summary>
	/// Holds twelve entries, matching baseAniCount, indexed in the same 0–11 range that
	/// GetAniIndexByName returns.
	/// </summary>
	public static WrapMode[] aniwrapmode =new WrapMode[]{
		WrapMode.ClampForever,
            WrapMode.Loop,
            WrapMode.Loop,
            WrapMode.Loop,
            WrapMode.Loop,
            WrapMode.Loop,
            WrapMode.Loop,
            WrapMode.ClampForever,
            WrapMode.ClampForever,
            WrapMode.ClampForever,
            WrapMode.ClampForever,
            WrapMode.Once
	};

	public Animation animations{
		get{return animations_;}
	}

	/// <summary>
	/// Case-sensitive search over indexes 0 to 11 only. "stand" returns 0, but "ride_move", at
	/// position 25 of aniName, returns -1.
	/// </summary>
	public static int GetAniIndexByName(string name){
		for (int i = 0; i < baseAniCount; i++) {
			if (aniName[i] == name) {
				return i;
			}
		}
		return -1;
	}
	public override void WriteXml(XmlElement xmlelemt,XmlDocument xmldoc){
		XmlElement chlde=xmldoc.CreateElement("","XYRoleBaseAni","");
		animations_.WriteXml(chlde,xmldoc);
		xmlelemt.AppendChild(chlde);
	}
	/// <summary>
	/// Expects the node that contains XYRoleBaseAni, such as the RoleReferenceItem root; the list
	/// is cleared and refilled from it.
	/// </summary>
	public override void ReadXml(XmlNode xmlnode){
		xmlnode=xmlnode.SelectSingleNode("XYRoleBaseAni");
		animations_.ReadXml(xmlnode);
	}
	/// <summary>
	/// Reference-equal instances match at once; a null other throws NullReferenceException.
	/// </summary>
	public bool Same(RoleBaseAni other){
		if (this==other) {
			return true;
		}

		return animations_.Same(other.animations_);
	}

	/// <summary>
	/// Unlike the copy constructor, this shares the same AnimationData objects with dest.
	/// </summary>
	public void CopyTo(RoleBaseAni dest){
		animations_.CopyTo(dest.animations_);
	}
	public void CopyFrom(RoleBaseAni sour){
		sour.CopyTo(this);
	}
}
}
