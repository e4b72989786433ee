using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RennoVex;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Class implementing a list of channels.
    /// </summary>
    public class ChannelList: List<Channel>
    {
        protected object syncRoot;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ChannelList() :base()
        {
          syncRoot=((System.Collections.ICollection)this).SyncRoot;
        }

        /// <summary>
        /// Gets a root object that can be used to synchronize access to this <see cref="ChannelList"/>.
        /// </summary>
        public object SyncRoot
        {
          get
          {
              return this.syncRoot;
          }
        }

        /// <summary>
        /// Saves the buffer.
        /// </summary>
        /// <param name="path">The path for save file.</param>
        /// <param name="format">The number format.</param>
        /// <param name="separator">Fields separator in the target file.</param>
        public void Save(string path,string format,string separator)
        {
          if (this.Count<1)
            return;
            if (string.IsNullOrEmpty(format))
              format="f3";
            if (string.IsNullOrEmpty(separator))
              separator="\t";
          int pointsCount=this[0].Count;
          double timeIncrement=this[0].TimeIncrement;
          string line;
          string dataInfo=string.Format("// Time increment: {0} s",timeIncrement);
          for (int c=0;c<this.Count;c++)
             dataInfo+=Environment.NewLine+string.Format("// Channel {0}: {1}",this[c].ChannelInfo.Name,
               this[c].ChannelInfo.Sensor==null?"U [V]":this[c].ChannelInfo.Sensor.GetLabel());
          // Rows are limited to the shortest channel so that indexing every channel by i stays in
          // range; extra samples in longer channels are not written.
          for (int c=1;c<this.Count;c++)
            if (this[c].Count<pointsCount)
              pointsCount=this[c].Count;
          // When any channel is empty, no file is created or overwritten.
          if (pointsCount<1)
            return;
          // False means an existing file at the path is overwritten, not appended to.
          StreamWriter file=new StreamWriter(path,false,Encoding.UTF8);
          try
          {
            if (! string.IsNullOrEmpty( dataInfo ))
                file.WriteLine( dataInfo );
            for (int i=0;i<pointsCount;i++)
            {
              // All channels share the first channel's time increment; for example, row 3 with an
              // increment of 0.001 s gets time 0.003.
              double time=i*timeIncrement;
              line=time.ToString(format)+separator;
              for (int c=0;c<this.Count;c++)
              {
               line+=this[c][i].ToString(format);
               // No separator is written after the last channel.
               if (c<this.Count-1)
                line+=separator;
              }
              file.WriteLine(line);
            }
          }
          finally
          {
            if (file!=null)
              file.Dispose();
          }
        }
    }
}
