/*
 * Holds the camera list reply and works out which camera and which mode are active. The service
 * returns every camera with its modes, plus the active camera ID and active mode.
 * SelectedCameraIndex finds that ID in the list, SelectedCameraConfigs takes that camera's modes,
 * and SelectedCameraConfigIndex matches the active mode against them by UniqueTag. Each index is
 * -1 when nothing matches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalleTec.CyvaZa
{
    public class CameraConfigInfo
    {
        [JsonProperty("width", NullValueHandling = NullValueHandling.Ignore)]
        public int Width;

        [JsonProperty("height", NullValueHandling = NullValueHandling.Ignore)]
        public int Height;

        [JsonProperty("fps", NullValueHandling = NullValueHandling.Ignore)]
        public int FPS;

        [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
        public string Format;

        // everything together is one unique tag.
        [JsonIgnore]
        public string UniqueTag
        {
            get
            {

                // A mode whose width and height are both 0 gets a fixed label whatever its format
                // or frame rate, so all such modes share one tag.
                if (Width == 0 && Height == 0)
                {
                    return "自动";
                }
                // For example, Format MJPG at 1280 by 720 and 30 fps gives "MJPG 1280x720@30".
                return string.Format("{0} {1}x{2}@{3}", this.Format, this.Width, this.Height, FPS);
            }
        }

        public string String()
        {
            return this.UniqueTag;
        }
}

    public class CameraInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string ID;

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name;

        [JsonProperty("usbPath", NullValueHandling = NullValueHandling.Ignore)]
        public string UsbPath;

        [JsonProperty("sysPath", NullValueHandling = NullValueHandling.Ignore)]
        public string SysPath;

        [JsonProperty("resolutionInfoList", NullValueHandling = NullValueHandling.Ignore)]
        public List<CameraConfigInfo> Configs;

        // everything together is one unique tag.
        [JsonIgnore]
        public string UniqueTag
        {
            get
            {
                // Name and ID joined; for example, Cam and 2 give "Cam(2)".
                return Name + "(" + this.ID + ")";
            }
        }
    }

    public class CameraEnumReplyData
    {
        [JsonProperty("cameraList", NullValueHandling = NullValueHandling.Ignore)]
        public List<CameraInfo> Cameras;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string ID;

        [JsonProperty("resolutionInfo", NullValueHandling = NullValueHandling.Ignore)]
        public CameraConfigInfo CameraConfigInfo;

        [JsonIgnore]
        public int SelectedCameraIndex { get
            {
                if (this.Cameras != null)
                {
                    // Returns the position of the first camera whose ID equals the active ID; a
                    // null list or no match gives -1.
                    var i = -1;
                    foreach (var camera in this.Cameras)
                    {
                        i++;
                        if (camera.ID == this.ID)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        [JsonIgnore]
        public List<CameraConfigInfo> SelectedCameraConfigs
        {
            get
            {
                // An index of -1 or one past the list end, or a camera without a mode list, yields a
                // fresh empty list rather than an indexing error or null.
                if (this.SelectedCameraIndex > -1 && this.Cameras.Count > this.SelectedCameraIndex)
                {
                    return this.Cameras[this.SelectedCameraIndex].Configs ?? new List<CameraConfigInfo>();
                }
                return new List<CameraConfigInfo>();
            }
        }

        [JsonIgnore]
        public int SelectedCameraConfigIndex
        {
            get
            {
                if (this.CameraConfigInfo != null)
                {
                    var i = -1;
                    foreach (var config in this.SelectedCameraConfigs)
                    {
                        i++;
                        // Modes are compared by tag, not by reference, because the active mode is
                        // a separate object deserialized from resolutionInfo; when two modes share
                        // a tag, the first one wins.
                        if (this.CameraConfigInfo.UniqueTag == config.UniqueTag)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }
    }

    public class CameraEnumReply : Response<CameraEnumReplyData>
    {
        
    }
}
