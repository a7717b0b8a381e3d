/*
 * Lists the command set that scripts can use, and defines the value and movement records those
 * scripts keep as text. Data.Deserialize turns one colon-separated record back into a typed value,
 * and it recurses on itself for list elements. Movement pairs Serialize with Deserialize, so a
 * target cell, a speed and a suspend count can be written out as text and read back.
 * CONST_UNIT_ATTRIBUTES names unit properties that match the CONST_ entries at the end of
 * STATEMENT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CrplCore{
    /// <summary>
    /// Entries take implicit values from 0 in declaration order, so inserting or reordering an
    /// entry shifts the number of every entry after it, and any stored or compared numeric value
    /// would change meaning.
    /// </summary>
    public enum STATEMENT {
        //data
        PUSH,
        READ,
        WRITE,
        DELETE,

        REFREAD,
        REFWRITE,
        REFEXISTS,
        EXISTS,

        CLEARLOCALS,
        OPENTRAN,
        CLOSETRAN,
        NOTPERSIST,

        //flow
        IF,
        ELSE,
        ENDIF,
        DO,
        LOOP,
        I,
        J,
        K,
        WHILE,
        REPEAT,
        ENDWHILE,
        BREAK,
        ONCE,
        ENDONCE,
        INVOCATIONCOUNT,
        DELAY,

        // math commands
        RANDINT,
        RANDFLOAT,
        DUP,
        DUP2,
        SWAP,
        POP,
        CLEARSTACK,
        STACKSIZE,

        ASINT,
        ASFLOAT,

        GT,
        GTE,
        LT,
        LTE,
        EQ,
        NEQ,
        EQ0,
        NEQ0,

        ADD,
        SUB,
        MUL,
        DIV,
        MOD,
        ABS,
        ROUND,
        NEG,

        SIN,
        COS,
        TAN,
        ASIN,
        ACOS,
        ATAN,
        ATAN2,

        PI,
        E,
        POW,
        SQRT,
        LOG,
        LN,
        LOG10,
        MIN,
        MAX,
        FLOOR,
        CEIL,
        APPROXIMATELY,

        AND,
        OR,
        XOR,
        NOT,
        TRUE,
        FALSE,

        CREATELIST,
        CREATELISTSTARTINGSIZE,

        GETLISTELEMENT,
        SETLISTELEMENT,

        APPENDTOLIST,
        PREPENDTOLIST,
        APPENDSTACKTOLIST,
        PREPENDSTACKTOLIST,
        INSERTLISTELEMENT,
        REMOVELISTELEMENT,
        GETLISTCOUNT,
        COPYLIST,
        DEEPCOPYLIST,

        // input commands
        GETKEY,
        GETKEYDOWN,
        GETKEYUP,
        GETMOUSEBUTTON,
        GETMOUSEBUTTONDOWN,
        GETMOUSEBUTTONUP,
        GETMOUSEPOSITION,
        GETMOUSESCREENPOSITION,
        GETMOUSESCREENPIXELPOSITION,
        GETMOUSECELL,
        ENABLENORMALKEYINPUT,
        ENABLENORMALMOUSE,
        ENABLEALTERNATECONTROLMODE,

        SETCAMERAPOSITION,
        GETCAMERAPOSITION,

        // mission control commands
        RESETGAMETIME,
        SETGAMETIME,
        SETGAMETIMEFRAMES,
        GETGAMETIMEFRAMES,
        PAUSEGAME,
        UNPAUSEGAME,
        OPERATEWHILEPAUSED,
        ISPAUSED,
        GETSCORE,
        SETADDITIONALSCORE,
        GETADDITIONALSCORE,
        ADDADDITIONALSCORE,
        SHOWMESSAGEDIALOG,
        ISMESSAGEDIALOGSHOWING,

        // utility commands
        DISTANCE,
        SHORTESTANGLE,

        // string commands
        CONCAT,
        SUBSTRING,
        STARTSWITH,
        ENDSWITH,
        SPLIT,
        STRINGTOLIST,
        STRINGLENGTH,
        TOUPPER,
        TOLOWER,

        MAPWIDTH,
        MAPHEIGHT,

        SCREENWIDTH,
        SCREENHEIGHT,

        RANDXCOORD,
        RANDYCOORD,
        RANDCOORDS,
        RANDCOORDSINRANGE,
        CURRENTCOORDS,
        CURRENTX,
        CURRENTY,
        SETCURRENTCOORDS,
        SETCURRENTX,
        SETCURRENTY,

        CURRENTPIXELCOORDS,
        GETUNITTRANSFORMPOSITION,

        SETSCREENMODE,

        SETSCREENCOORDS,
        SETSCREENCOORDX,
        SETSCREENCOORDY,

        SETSCREENPIXELCOORDS,
        SETSCREENPIXELCOORDX,
        SETSCREENPIXELCOORDY,

        // target offset commands
        GETTARGETOFFSETX,
        GETTARGETOFFSETY,
        SETTARGETOFFSETX,
        SETTARGETOFFSETY,

        GETUNITTARGETOFFSETX,
        GETUNITTARGETOFFSETY,
        SETUNITTARGETOFFSETX,
        SETUNITTARGETOFFSETY,

        // miscellaneous commands
        CELLTOPIXEL,
        PIXELTOCELL,
        RANDUNITCOORDS,

        GETDIGITALIS,
        SETDIGITALIS,
        GETDIGITALISRAW,
        SETDIGITALISRAW,
        GETDIGITALISGROWTH,
        SETDIGITALISGROWTH,
        ISDIGITALISCONNECTED,

        CREATERUNNER,
        CREATESPORE,
        CREATEEFFECT,
        CREATEEFFECTCLIPPED,
        CREATEMIST,

        SETCREEPER,
        SETCREEPERNOLOWER,
        ADDCREEPER,
        GETCREEPER,
        ISCREEPERINRANGE,
        DAMAGECREEPER,
        GETDEEPESTCREEPERCELL,
        GETNEARESTGROUNDENEMY,
        SETCREEPERFLOWRATE,
        SETCREEPERFLOWRATEONDIGITALIS,
        SETCREEPERFLOWRATERL,
        SETCREEPERFLOWRATEUD,
        SETCREEPERFLOWRATEONDIGITALISRL,
        SETCREEPERFLOWRATEONDIGITALISUD,
        SETCREEPEREVAPORATIONLIMIT,
        SETCREEPERMAX,
        SETANTICREEPERMAX,
        SETCREEPERCOLORS,
        GETCREEPERCOLORS,

        FLOODFILLTERRAIN,
        PATHFINDTERRAIN,
        GETRUNNERCOUNT,
        GETGLOBALRUNNERCOUNT,
        GETCOMMANDNODECOUNT,
        GETUNITCOUNTINRANGE,
        ISTERRAINLOS,
        GETALLUNITSINRANGE,
        GETUNITSINRANGE,
        GETENEMYUNITSINRANGE,
        GETCORESWITHVAR,
        GETUNITAT,
        GETTECHARTIFACTTYPE,
        SETTECHARTIFACTTYPE,

        GETTERRAIN,
        GETVOID,
        GETWALL,
        SETTERRAIN,
        SETVOID,
        SETWALL,

        SETTERRAINOVERRIDE,
        GETTERRAINOVERRIDE,

        SETWIND,

        ENABLETOWERFIELD,
        DISABLETOWERFIELD,
        SETFIELDCELL,
        SETPINFIELDCELL,
        GETFIELDCELL,
        GETPINFIELDCELL,

        CREATEUNIT,
        ADDSCRIPTTOUNIT,
        SETSCRIPTVAR,
        GETSCRIPTVAR,
        QUEUEMOVE,
        GETQUEUEDMOVECOUNT,
        ABORTMOVE,
        SUSPENDMOVE,
        CLEARQUEUEDMOVES,

        SETIMAGE,
        REMOVEIMAGES,

        SETIMAGECOLOR,
        SETIMAGEROTATION,
        SETIMAGEPOSITION,
        SETIMAGEPOSITIONX,
        SETIMAGEPOSITIONY,
        SETIMAGEPOSITIONZ,
        SETIMAGESCALE,
        SETIMAGESCALEX,
        SETIMAGESCALEY,

        GETIMAGECOLOR,
        GETIMAGEROTATION,
        GETIMAGEPOSITION,
        GETIMAGEPOSITIONX,
        GETIMAGEPOSITIONY,
        GETIMAGEPOSITIONZ,
        GETIMAGESCALE,
        GETIMAGESCALEX,
        GETIMAGESCALEY,

        ASCENDTOORBIT,
        DROPFROMORBIT,

        MAKERAIN,
        FIREAOO,
        FAILMISSION,

        PLAYSOUND,

        SETPOPUPTEXT,
        SETPOPUPTEXTX,
        SETPOPUPTEXTY,
        SETPOPUPTEXTALWAYSVISIBLE,

        SETTEXT,
        SETTEXTCOLOR,
        SETTEXTSIZE,
        SETTEXTX,
        SETTEXTY,
        SETTEXTANCHOR,

        SHOWCONVERSATION,
        ADDCONVERSATIONMESSAGE,
        CLEARCONVERSATION,
        DESTROYCONVERSATION,
        SHOWOPENINGCONVERSATION,

        SHOWMESSAGE,
        SHOWMESSAGEDISMISSIBLE,
        WASMESSAGEDISMISSED,
        CONVERSATIONSHOWING,

        CREATEINDICATORARROW,
        DESTROYINDICATORARROW,

        GETCURRENTBUILDTAB,

        DESTROY,
        DAMAGE,

        DESTROYALLENEMYUNITS,

        // queries
        ARTIFACTCOLLECTED,

        SETBUILDLIMIT,
        GETTECHLIMIT,
        SETTECHLIMIT,

        // script commands
        SELF,
        GETUNITATTRIBUTE,
        SETUNITATTRIBUTE,
        GETUNITTYPE,

        SETTIMER0,
        SETTIMER1,
        SETTIMER2,
        SETTIMER3,
        GETTIMER0,
        GETTIMER1,
        GETTIMER2,
        GETTIMER3,

        ISEDITMODE,
        SETSYSTEMINHIBITED,

        // debug commands
        DEBUG,
        TRACE,
        TRACE2,
        TRACE3,
        TRACE4,
        TRACE5,
        TRACESTACK,
        CLEARTRACELOG,
        SHOWTRACELOG,
        HIDETRACELOG,
        GETUPDATECOUNT,
        ELAPSEDTIME,

        /// <summary>
        /// CALL, FUNC and RETURN sit together with EOS and NULLCOMMAND, after the debug group and
        /// before the constants.
        /// </summary>
        CALL,
        FUNC,
        RETURN,
        EOS,

        NULLCOMMAND,

        // constants
        CONST_COORDX,
        CONST_COORDY,
        CONST_PIXELCOORDX,
        CONST_PIXELCOORDY,
        CONST_ISBUILDING,
        CONST_BUILDCOST,
        CONST_CONNECTABLE,
        CONST_REQUESTPACKETS,
        CONST_REQUESTACPACKETS,
        CONST_PACKETREQUESTDELAY,
        CONST_ACPACKETREQUESTDELAY,
        CONST_CANREQUESTAMMO,
        CONST_HEALRATE,
        CONST_ISDESTROYED,
        CONST_ISLANDED,
        CONST_HEALTH,
        CONST_MAXHEALTH,
        CONST_AMMO,
        CONST_MAXAMMO,
        CONST_AMMOAC,
        CONST_MAXAMMOAC,
        CONST_CREATEPZ,
        CONST_DESTROYONDAMAGE,
        CONST_TAKEMAPSPACE,
        CONST_CELLWIDTH,
        CONST_CELLHEIGHT,
        CONST_SUPPORTSDIGITALIS,
        CONST_COUNTSFORVICTORY,
        CONST_NULLIFIERDAMAGES,
        CONST_NULLIFIERDAMAGEAMT,
        CONST_SNIPERTARGET,
        CONST_SNIPERIGNORELOS,
        CONST_BEAMTARGET,
        CONST_THORTARGET,
        CONST_DESTROYMODE,
        CONST_SHOWHEALTHBAR,
        CONST_SHOWAMMOBAR,
        CONST_SHOWAMMOACBAR,
    };

    public partial class Data{
        /// <summary>
        /// The numbers are explicit, so Enum.Parse in Deserialize accepts either the name, such as
        /// "INT", or the digit, such as "1", as the type tag.
        /// </summary>
        public enum TYPE {NULL = 0, INT = 1, FLOAT = 2, STRING = 3, LIST = 4}

        /// <summary>
        /// Fills this value from one record; version 0 uses a fixed four-field layout, and every
        /// later version stores a type tag plus one payload field. Any parse failure is logged and
        /// swallowed rather than thrown, so fields assigned before the failing step keep their new
        /// values.
        /// </summary>
        public void Deserialize(string s, int version){
            try {
                // Version 0 layout is TYPE:int:float[:base64 string], with all three numeric slots
                // always present; list_val is not touched on this path.
                if(version == 0){
                    // be paranoid- only accept strings with length <= 65535
                    if (s.Length > 65535) {
                        // The truncated string replaces s, so the catch block logs the shortened
                        // text rather than the input.
                        s = s.Substring(0, 65535);
                    }
                    // If fewer than three fields are present, split[1] or split[2] throws
                    // IndexOutOfRangeException, which the catch below logs.
                    string[] split = s.Split(':');
                    type = (TYPE)Enum.Parse(typeof(TYPE), split[0]);
                    int_val = int.Parse(split[1]);
                    float_val = float.Parse(split[2]);
                    // With only three fields the string slot is cleared to null, so "INT:7:0"
                    // gives int_val 7 and no string.
                    if (split.Length > 3) {
                        string_val = split[3];
                        string_val = XMLHelper.DecodeFrom64(string_val);
                    }
                    else {
                        string_val = null;
                    }
                }
                else {
                    // From version 1 on, only the field that matches the type is parsed and the
                    // other slots are reset, so "FLOAT:1.5" gives float_val 1.5 with int_val 0 and
                    // string_val and list_val null.
                    string[] split = s.Split(':');
                    // An empty tag, as from an empty input string, leaves every field unchanged,
                    // since no branch assigns anything.
                    if(split[0] != null && split[0] != string.Empty){
                        type = (TYPE)Enum.Parse(typeof(TYPE), split[0]);
                        if(type == TYPE.NULL){
                            int_val = 0;
                            float_val = 0;
                            string_val = null;
                            list_val = null;
                        }
                        else if(type == TYPE.INT){
                            int_val = int.Parse(split[1]);
                            float_val = 0;
                            string_val = null;
                            list_val = null;
                        }
                        else if(type == TYPE.FLOAT){
                            int_val = 0;
                            float_val = float.Parse(split[1]);
                            string_val = null;
                            list_val = null;
                        }
                        else if(type == TYPE.STRING){
                            int_val = 0;
                            float_val = 0;
                            // The string payload is base64, whose alphabet has no ':' or ',', so
                            // the text can hold either character without breaking the outer split.
                            string_val = XMLHelper.DecodeFrom64(split[1]);
                            list_val = null;
                        }
                        else if(type == TYPE.LIST){
                            int_val = 0;
                            float_val = 0;
                            string_val = null;
                            // A new list is made on every call, so deserializing into a reused
                            // Data drops its old elements.
                            list_val = new List<Data>();
                            
                            string substr;
                            // Versions above 1 decode the list payload with the ASCII helper, and
                            // version 1 uses the other decoder, so the version passed in must
                            // match the one used to write the payload.
                            if (version > 1) {
                                substr = XMLHelper.DecodeAsciiFrom64(split[1]); 
                            }
                            else {
                                substr = XMLHelper.DecodeFrom64(split[1]);
                            }
                            // An empty payload is an empty list, not one empty element.
                            string[] datums = substr == string.Empty ? new string[0] : substr.Split(',');
                            // Each element is parsed with the same version, and a nested LIST
                            // element recurses again; because its payload is base64, the commas
                            // inside it never split the outer list.
                            foreach(string datum in datums){
                                Data d = new Data();
                                d.Deserialize(datum, version);
                                list_val.Add(d);
                            }
                        }
                    } // if split[0] != null && != string.Empty
                }
            }
            catch (System.Exception e) {
                // A failure inside one list element is caught by that element's own call, so the
                // bad element is still added with whatever fields it set, and the outer list goes
                // on.
                Debug.Log("Data Deserialize Exception: " + e.Message);
                Debug.Log("Data Deserialize Exception contents: " + s);
            }
        } // Data Deserialize
    };

    /// <summary>
    /// One queued move: a target cell in whole-number coordinates, a speed, and a count of
    /// suspensions.
    /// </summary>
    private struct Movement{
        public float speed;
        public int targetGSX;
        public int targetGSY;
        public int suspendCount;

        /// <summary>
        /// A new move always starts with suspendCount 0.
        /// </summary>
        public Movement(int gsx, int gsy, float speed){
            targetGSX = gsx;
            targetGSY = gsy;
            this.speed = speed;
            suspendCount = 0;
        }

        /// <summary>
        /// Writes the fields as x:y:speed:suspendCount; for example, Movement(3, 4, 1.5f) gives
        /// "3:4:1.5:0" under a culture whose decimal mark is '.'.
        /// </summary>
        public string Serialize(){
            return targetGSX + ":" + targetGSY + ":" + speed + ":" + suspendCount;
        }

        /// <summary>
        /// Reverses Serialize but, unlike Data.Deserialize, does not catch errors, so a malformed
        /// string throws to the caller. Because Movement is a struct, calling this on a copy taken
        /// from a collection does not change the stored element.
        /// </summary>
        public void Deserialize(string s){
            string[] split = s.Split(':');
            targetGSX = int.Parse(split[0]);
            targetGSY = int.Parse(split[1]);
            speed = float.Parse(split[2]);
            // Accepts a three-field form with no count, such as "3:4:1.5", which gives
            // suspendCount 0.
            if(split.Length >= 4){
                suspendCount = int.Parse(split[3]);
            }
            else{
                suspendCount = 0;
            }
        }
    };

    /// <summary>
    /// Names the same unit properties as the CONST_ entries of STATEMENT, but HEALRATE comes after
    /// ISLANDED here, so converting between the two by numeric value would shift entries in that
    /// range.
    /// </summary>
    private enum CONST_UNIT_ATTRIBUTES {
        COORDX,
        COORDY,
        PIXELCOORDX,
        PIXELCOORDY,
        ISBUILDING,
        BUILDCOST,
        CONNECTABLE,
        REQUESTPACKETS,
        REQUESTACPACKETS,
        PACKETREQUESTDELAY,
        ACPACKETREQUESTDELAY,
        CANREQUESTAMMO,
        ISDESTROYED,
        ISLANDED,
        HEALRATE,
        HEALTH,
        MAXHEALTH,
        AMMO,
        MAXAMMO, 
        AMMOAC,
        MAXAMMOAC,
        CREATEPZ,
        DESTROYONDAMAGE,
        TAKEMAPSPACE,
        CELLWIDTH,
        CELLHEIGHT,

        SUPPORTSDIGITALIS,
        COUNTSFORVICTORY,
        NULLIFIERDAMAGES,
        NULLIFIERDAMAGEAMT,
        SNIPERTARGET,
        SNIPERIGNORELOS,
        BEAMTARGET,
        THORTARGET,
        DESTROYMODE,
        SHOWHEALTHBAR,
        SHOWAMMOBAR,
        SHOWAMMOACBAR,
    };

};
