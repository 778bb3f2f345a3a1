/*
 * Holds a logging configuration row: duration, histogram limit, threshold and mode flags, links to
 * drive-by and broadcast settings, and its epochs and loggers. It also raises change notification.
 * OnPropertyChanged raises PropertyChanged by name. The expression overload turns a lambda such as
 * () => name into the string "name" through GetMemberNameFromExpression. VerifyPropertyName checks
 * a name against the TypeDescriptor properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public partial class Configuration : INotifyPropertyChanged
    {
        public Configuration()
        {
            // All three collections start empty, so callers can add to them without null checks.
            EpochConfigurations = new HashSet<EpochConfiguration>();
            Epoches = new HashSet<Epoch>();
            Loggers = new HashSet<Logger>();
        }
    
        public long guid { get; set; }
        public string name { get; set; }
        public long duration { get; set; }
        public long max_seconds_histogram { get; set; }
        public Nullable<long> driveby_id { get; set; }
        public Nullable<long> broadcast_id { get; set; }
        public Nullable<bool> auto_readback { get; set; }
        public Nullable<bool> survey_mode { get; set; }
        public Nullable<long> threshold { get; set; }

    
        public virtual ICollection<EpochConfiguration> EpochConfigurations { get; set; }
        public virtual ICollection<Epoch> Epoches { get; set; }
        public virtual ICollection<Logger> Loggers { get; set; }
        public virtual DrivebyConfiguration DrivebyConfiguration { get; set; }
        public virtual BroadcastConfiguration BroadcastConfiguration { get; set; }

        #region Notify Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and the call is skipped.
            if (this.PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, args);
            }
        }

        protected virtual void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            OnPropertyChanged(GetMemberNameFromExpression(property));
        }

        public string GetMemberNameFromExpression<TProperty>(Expression<Func<TProperty>> property)
        {
            var lambda = (LambdaExpression)property;

            MemberExpression memberExpression = null;

            if (lambda != null)
            {
                // A value-type property read through a lambda typed to object, such as () =>
                // duration, is wrapped in a Convert node, so the member sits in the operand.
                if (lambda.Body is UnaryExpression)
                {
                    var unaryExpression = (UnaryExpression)lambda.Body;
                    memberExpression = (MemberExpression)unaryExpression.Operand;
                }
                else
                {
                    memberExpression = (MemberExpression)lambda.Body;
                }

                if (memberExpression != null)
                {
                    return memberExpression.Member.Name;
                }
            }
            // Reached only when property is null. A body that is not a member access makes the
            // casts above throw instead.
            return string.Empty;
        }

        /// <summary>
        /// Calls to this method are dropped from builds where DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;
                // The flag defaults to false, so an unknown name is ignored unless the flag is
                // set.
                if (this.ThrowOnInvalidPropertyName)
                {
                    throw new System.Exception(msg);
                }
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Plain int thresholds that default to 0, unlike the nullable TH2 to TH4 kept on Epoch.
        /// </summary>
        public int TH2 { get; set; }
        public int TH3 { get; set; }
        public int TH4 { get; set; }

        #endregion
    }
}
