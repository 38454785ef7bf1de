/*
 * Holds per-class sign-in settings that travel as one pipe-separated string of eight fields.
 * ClassSignInTimeSet keeps the eight fields as raw integers and its SID property writes them back
 * in the same order. SignInTimeSet reads the same layout but replaces each -1 field with a value
 * from swq, picked by class type, and turns three fields into booleans through Data.GetBoolean.
 * Both constructors ignore fields past the eighth.
 */
using System;
using static VELLEREN.swq;

namespace VELLEREN.Kernel
{
    public class ClassSignInTimeSet
    {
        /// <summary>
        /// All fields start at -1 except _AutoAttendLessons, which starts at 1; they keep these
        /// values when the string constructor gets no usable input.
        /// </summary>
        private int _AutoAbsent = -1;
        private int _TruancyDepleteLesson = -1;
        private int _LeaveDepleteLesson = -1;
        private int _AutoLT = -1;
        private int _AutoAttendLessons = 1;
        private int _UpStart = -1;
        private int _UpEndAndDownStart = -1;
        private int _DownEnd = -1;

        public ClassSignInTimeSet(string parms)
        {
            if (!string.IsNullOrEmpty(parms))
            {
                // Field order is: auto absent, truancy, leave, auto LT, attended lessons, up
                // start, up end/down start, down end. SID and SignInTimeSet use the same order.
                string[] p = parms.Split('|');
                // A string with fewer than eight fields is not partly applied. For example,
                // "1|2|3" leaves every field at its initial value.
                if (p.Length >= 8)
                {
                    _AutoAbsent = swq.Tools.GetInt(p[0], -1);
                    _TruancyDepleteLesson = swq.Tools.GetInt(p[1], -1);
                    _LeaveDepleteLesson = swq.Tools.GetInt(p[2], -1);
                    _AutoLT = swq.Tools.GetInt(p[3], -1);
                    _AutoAttendLessons = swq.Tools.GetInt(p[4], 1);
                    _UpStart = swq.Tools.GetInt(p[5], -1);
                    _UpEndAndDownStart = swq.Tools.GetInt(p[6], -1);
                    _DownEnd = swq.Tools.GetInt(p[7], -1);
                }
            }
        }

        /// <summary>
        /// Stores each argument exactly as passed, with no range checks.
        /// </summary>
        public ClassSignInTimeSet(int autoAbsent, int truancyDepleteLesson, int leaveDepleteLesson, int autoLT, int autoAttendLessons, int upStart, int upEndAndDownStart, int downEnd)
        {
            this._AutoAbsent = autoAbsent;
            this._TruancyDepleteLesson = truancyDepleteLesson;
            this._LeaveDepleteLesson = leaveDepleteLesson;
            this._AutoLT = autoLT;
            this._AutoAttendLessons = autoAttendLessons;
            this._UpStart = upStart;
            this._UpEndAndDownStart = upEndAndDownStart;
            this._DownEnd = downEnd;
        }

        public int AutoAbsent
        {
            get
            {
                return this._AutoAbsent;
            }
        }

        public int TruancyDepleteLesson
        {
            get
            {
                return this._TruancyDepleteLesson;
            }
        }

        public int LeaveDepleteLesson
        {
            get
            {
                return this._LeaveDepleteLesson;
            }
        }

        public int AutoLT
        {
            get
            {
                return this._AutoLT;
            }
        }

        public int AutoAttendLessons
        {
            get
            {
                return this._AutoAttendLessons;
            }
        }

        public int UpStart
        {
            get
            {
                return this._UpStart;
            }
        }

        public int UpEndAndDownStart
        {
            get
            {
                return this._UpEndAndDownStart;
            }
        }

        public int DownEnd
        {
            get
            {
                return this._DownEnd;
            }
        }

        /// <summary>
        /// Joins the eight values with "|" and then adds seven more pipes, which gives fifteen
        /// fields with the last seven empty. A default instance yields
        /// "-1|-1|-1|-1|1|-1|-1|-1|||||||". Passing that back to the string constructor gives 15
        /// parts, which passes the length check, so the eight values survive the round trip.
        /// </summary>
        public string SID
        {
            get
            {
                return _AutoAbsent + "|"
                    + _TruancyDepleteLesson + "|"
                    + _LeaveDepleteLesson + "|"
                    + _AutoLT + "|"
                    + _AutoAttendLessons + "|"
                    + _UpStart + "|"
                    + _UpEndAndDownStart + "|"
                    + _DownEnd
                    + "|||||||";
            }
        }
    }

    public class SignInTimeSet
    {
        private int _AutoAbsent = 0;
        private bool _TruancyDepleteLesson = false;
        private bool _LeaveDepleteLesson = false;
        private bool _AutoLT = false;
        private int _AutoAttendLessons = 1;
        private int _UpStart = -1;
        private int _UpEndAndDownStart = -1;
        private int _DownEnd = -1;
        private int _ClassType = -1;

        public SignInTimeSet(string parms, int classType)
        {
            _ClassType = classType;
            // The defaults are set before parsing so that an empty or short string still ends up
            // with swq values. Class type 0 picks the plain settings, and any other value picks
            // the 1v1 ones.
            _AutoAbsent = classType == 0 ? swq.AutoAbsent : swq.AutoAbsent1v1;
            _TruancyDepleteLesson = classType == 0 ? swq.AbsentDepleteLesson : swq.AbsentDepleteLesson1v1;
            _LeaveDepleteLesson = classType == 0 ? swq.LeaveDepleteLesson : swq.LeaveDepleteLesson1v1;
            // Auto LT takes the same swq default whatever the class type.
            _AutoLT = swq.AutoPPAttend;
            _AutoAttendLessons = 1;
            _UpStart = swq.UpStart;
            _UpEndAndDownStart = swq.UpEndAndDownStart;
            _DownEnd = swq.DownEnd;

            if (!string.IsNullOrEmpty(parms))
            {
                string[] p = parms.Split('|');
                if (p.Length >= 8)
                {
                    int autoAbsent = swq.Tools.GetInt(p[0], -1);
                    int truancy = swq.Tools.GetInt(p[1], -1);
                    int leave = swq.Tools.GetInt(p[2], -1);
                    int autoLT = swq.Tools.GetInt(p[3], -1);
                    // Unlike ClassSignInTimeSet, this field is read with -1 rather than 1, so the
                    // -1 check below is what supplies 1.
                    int attendLessons = swq.Tools.GetInt(p[4], -1);
                    int upStart = swq.Tools.GetInt(p[5], -1);
                    int upEnd = swq.Tools.GetInt(p[6], -1);
                    int downEnd = swq.Tools.GetInt(p[7], -1);

                    // In this class -1 means "use the default", so a literal -1 in the string can
                    // never be kept. For example, "-1|…" with classType 2 gives swq.AutoAbsent1v1.
                    _AutoAbsent = autoAbsent == -1 ? (classType == 0 ? swq.AutoAbsent : swq.AutoAbsent1v1) : autoAbsent;
                    // Any value other than -1 goes to Data.GetBoolean with false as the second
                    // argument. The same rule applies to the leave and auto LT fields.
                    _TruancyDepleteLesson = truancy == -1 ? (classType == 0 ? swq.AbsentDepleteLesson : swq.AbsentDepleteLesson1v1) : Data.GetBoolean(truancy, false);
                    _LeaveDepleteLesson = leave == -1 ? (classType == 0 ? swq.LeaveDepleteLesson : swq.LeaveDepleteLesson1v1) : Data.GetBoolean(leave, false);
                    _AutoLT = autoLT == -1 ? swq.AutoPPAttend : Data.GetBoolean(autoLT, false);
                    _AutoAttendLessons = attendLessons == -1 ? 1 : attendLessons;
                    _UpStart = upStart == -1 ? swq.UpStart : upStart;
                    _UpEndAndDownStart = upEnd == -1 ? swq.UpEndAndDownStart : upEnd;
                    _DownEnd = downEnd == -1 ? swq.DownEnd : downEnd;
                }
            }
        }


        public int AutoAbsent
        {
            get
            {
                return this._AutoAbsent;
            }
        }

        public bool TruancyDepleteLesson
        {
            get
            {
                return this._TruancyDepleteLesson;
            }
        }

        public bool LeaveDepleteLesson
        {
            get
            {
                return this._LeaveDepleteLesson;
            }
        }

        public bool AutoLT
        {
            get
            {
                return this._AutoLT;
            }
        }

        public int AutoAttendLessons
        {
            get
            {
                return this._AutoAttendLessons;
            }
        }

        public int UpStart
        {
            get
            {
                return this._UpStart;
            }
        }

        public int UpEndAndDownStart
        {
            get
            {
                return this._UpEndAndDownStart;
            }
        }

        public int DownEnd
        {
            get
            {
                return this._DownEnd;
            }
        }

        /// <summary>
        /// Setting ClassType only changes the stored number. The defaults already chosen in the
        /// constructor from the original class type are not worked out again.
        /// </summary>
        public int ClassType
        {
            get
            {
                return _ClassType;
            }
            set
            {
                _ClassType = value;
            }
        }
    }
}
