/*
 * Produces one animated number per frame, read through _out as _in_default_val plus the wave. The
 * wave steps through _in_amplitude_ar, drawing one half-sine per entry with that entry as its
 * peak, then counts a repeat and starts over. It halts after _in_repeats passes, or never when
 * that is 0. Output stays at _in_default_val until _initiate is called.
 */
using UnityEngine;

namespace seltenex.server
{
    class _costum_wave : MonoBehaviour
    {

        // public 
        public enum wave_template { sin_wave, click, bounce_x2, bounce_x3 }
        public float _in_Offset_y;
        public float _in_deg_per_sec = 180;
        public float _in_default_val = 1;
        public float _in_amplitude_multiplyer = 1;
        public float[] _in_amplitude_ar;
        public bool _in_costume_amplitude;
        public int _in_repeats = 1;

        //private
        float _out_wave;

        float wave;
        float t;
        float amplitude = 1;
        float length = 1;


        int index;
        int rpts;
        bool stop_sin = true;
        bool master_stop = true;

        public wave_template _in_template;
        /// <summary>
        /// Clears the repeat count but keeps t and index, so a restart during a pass resumes from
        /// the current segment.
        /// </summary>
        public void _initiate()
        {
            master_stop = false;
            wave = 0;
            rpts = 0;

        }


        public float _out()
        {
            return _out_wave;
        }
       

        public void Update()
        {
            // Unless _in_costume_amplitude is set, the chosen template overwrites the array every
            // frame; when it is set, the array is used as given and needs at least one entry for
            // the read below.
            if (_in_costume_amplitude == false)
            {
                if (_in_template == wave_template.sin_wave)
                {
                    _in_amplitude_ar = new float[] { 0.5f, -0.5f };
                }
                if (_in_template == wave_template.click)
                {
                    _in_amplitude_ar = new float[] { -0.25f, 0.1f, 0f };
                }
                if (_in_template == wave_template.bounce_x2)
                {
                    _in_amplitude_ar = new float[] { 0.6f, 0.3f, 0f };
                }
                if (_in_template == wave_template.bounce_x3)
                {
                    _in_amplitude_ar = new float[] { 0.6f, 0.3f, 0.15f, 0f };
                }
            }

            // A switch to a shorter array starts it over from its first entry.
            if (index >= _in_amplitude_ar.Length)
            {
                index = 0;
            }
            amplitude = _in_amplitude_ar[index];

            if (master_stop == false)
            {
                if (rpts >= _in_repeats)
                {
                    stop_sin = true;
                }
                else
                {
                    stop_sin = false;
                }
                // Zero repeats overrides the check above and loops forever.
                if (_in_repeats == 0)
                {
                    stop_sin = false;
                }
                if (stop_sin == false)
                {
                    // Dividing by the absolute peak makes smaller peaks run faster, and
                    // _in_amplitude_multiplyer scales only this speed, not the height. Example
                    // with sin_wave, 180 deg/s and multiplier 1: 180/0.5 = 360 deg/s, so each half
                    // takes 0.5 s. Click's final 0 entry gets an infinite rate and is skipped
                    // within one frame.
                    t += _in_deg_per_sec * (1 / (Mathf.Abs(amplitude * _in_amplitude_multiplyer))) * (Time.deltaTime);
                    // Each array entry covers one half-sine, from 0 to 180 degrees. A zero amplitude
                    // in a frame of no time gives NaN: that entry ends too.
                    if (t >= 180 || float.IsNaN(t))
                    {
                        index += 1;
                        t = 0;
                    }
                    if (index >= _in_amplitude_ar.Length)
                    {
                        index = 0;
                        rpts++;

                    }
                }
                // The sine of 0 to 180 degrees is never negative, so each half's sign comes from
                // its entry. Once halted, t and index are both 0, so the wave rests at
                // _in_Offset_y.
                wave = (Mathf.Sin(t * Mathf.Deg2Rad * length)) * amplitude + _in_Offset_y;
            }
            else
            {
                // Before _initiate the offset is not added either, so the output is exactly
                // _in_default_val.
                wave = 0;
                rpts = 0;
            }
            _out_wave = _in_default_val + wave;
        }
    }
}
