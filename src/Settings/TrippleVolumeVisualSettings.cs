/*
 * Serializable visual settings holding three RectSettings, for volume, up delta and down delta, on
 * top of the available-delta base settings. Both constructors end by passing the three instances
 * to register_fields. Deserialization picks key names according to LoadVersion, and GetObjectData
 * writes the plain names that the non-zero branch reads. Assign copies into the existing
 * RectSettings objects rather than replacing them.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;

using PowerLanguage;


namespace ChartingPlugin.Settings
{
    [Serializable]
    public class TrippleVolumeVisualSettings : AvailableDeltaVolumeVisualSettings
    {
        public TrippleVolumeVisualSettings ( )
        {
            // The properties must exist before register_fields is given them.
            Init ( );

            register_fields ( new ElementSettings[]{ Volume
                                                   , UpDelta
                                                   , DownDelta
                                                   } );
        }


        protected TrippleVolumeVisualSettings(SerializationInfo info, StreamingContext context)
            : base ( info, context )
        {
            // When LoadVersion is 0, keys in the <Name>k__BackingField form are read. Each read
            // sits in its own try, so a failing key is skipped and the property keeps its prior
            // value.
            if ( 0 == LoadVersion )
            {
                try { DownDelta = (RectSettings)info.GetValue ( "<DownDelta>k__BackingField", typeof ( RectSettings ) ); } catch ( Exception ) {}
                try { UpDelta = (RectSettings)info.GetValue ( "<UpDelta>k__BackingField", typeof ( RectSettings ) ); } catch ( Exception ) {}
                try { Volume = (RectSettings)info.GetValue ( "<Volume>k__BackingField", typeof ( RectSettings ) ); } catch ( Exception ) {}
            }
            else
            {
                // Any other version reads the plain names written by GetObjectData, and a missing
                // key throws.
                DownDelta = (RectSettings)info.GetValue ( "DownDelta", typeof ( RectSettings ) );
                UpDelta = (RectSettings)info.GetValue ( "UpDelta", typeof ( RectSettings ) );
                Volume = (RectSettings)info.GetValue ( "Volume", typeof ( RectSettings ) );
            }

            // Runs after loading, so the instances registered are the deserialized ones.
            register_fields ( new ElementSettings[]{ Volume
                                                   , UpDelta
                                                   , DownDelta
                                                   } );
        }


        private void Init ( )
        {
            Volume = new RectSettings ( );
            UpDelta = new RectSettings ( );
            DownDelta = new RectSettings ( );
        }


        /// <summary>
        /// Creates fresh RectSettings before deserialization populates the object.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingMethod ( StreamingContext context )
        {
            Init ();
        }
        

        protected override BaseVisualSettings CreateInstance ( )
        {
            return new TrippleVolumeVisualSettings ( );
        }


        public override void Assign ( BaseVisualSettings other )
        {
            base.Assign ( other );

            // The cast throws if other is not a TrippleVolumeVisualSettings.
            var other_vp = (TrippleVolumeVisualSettings)other;

            // Copies into the current instances, so the objects already handed to register_fields
            // keep their identity.
            DownDelta.Assign ( other_vp.DownDelta );
            UpDelta.Assign ( other_vp.UpDelta );
            Volume.Assign ( other_vp.Volume );
        }


        public override void GetObjectData ( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData ( info, context );

            info.AddValue ( "DownDelta", DownDelta );
            info.AddValue ( "UpDelta", UpDelta );
            info.AddValue ( "Volume", Volume );
        }


        public RectSettings DownDelta { get; private set; }
        public RectSettings UpDelta { get; private set; }
        public RectSettings Volume { get; private set; }
    }
}
