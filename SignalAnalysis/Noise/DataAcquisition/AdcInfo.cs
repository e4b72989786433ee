/*
 * Holds a channel name and a gain, both set once in the constructor, exposes them through
 * getter-only properties, and formats both into a single sentence in ToString.
 */
using System;
namespace Noise.DataAcquisition {
  public class AdcInfo {
    protected String channel;
    protected Double gain;

    public AdcInfo(String channel,Double gain) {
      this.channel=channel;
      this.gain=gain;
    }

    public String Channel { get { return channel; } }

    public Double Gain { get { return gain; } }

    public override String ToString() {
      return String.Format("Assigned channel: {0}. Gain set: {1}.",channel,gain);
    }
  }
}
