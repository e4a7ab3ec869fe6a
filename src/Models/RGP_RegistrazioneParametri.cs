namespace Zennelix.Models
{
    /// <summary>
    /// One row holds the device ids of all points for a single control unit at one sampling time.
    /// SQLite-net maps each public property to a column with the same name, so this table has 503
    /// columns: id, time, serial, and 500 point columns. Renaming a property or changing its type
    /// changes the column it maps to. SQLite-net only adds missing columns to an existing table, so
    /// a database file made with the old shape keeps its old column next to the new one. An insert
    /// or update binds one parameter per column, about 503 values per statement. SQLite limits how
    /// many parameters one statement may bind, so check that limit before adding more points.
    /// </summary>
    public class RGP_RegistrazioneParametri
    {
        /// <summary>
        /// A new instance holds 0 here until a value is assigned. The type gives no other sign that
        /// a record has not been stored yet.
        /// </summary>
        public int RGP_Id { get; set; } // ID (Primary Key) colonna PK della tavola RGP

        /// <summary>
        /// Held as text, not as a DateTime, so the type enforces no format and the value can be
        /// null or empty. Any comparison or sort on this property compares strings. That follows
        /// time order only when every writer uses the same fixed-width layout with the largest unit
        /// first. Code that needs a real time must parse the string and deal with a parse failure.
        /// </summary>
        public string RGP_DateTime { get; set; } // Data dell' ultimo campionamento disponibile

        /// <summary>
        /// A 32-bit int, so the largest serial it can hold is 2,147,483,647. A serial with leading
        /// zeros loses them here, and one with letters cannot be stored. A new instance holds 0, so
        /// an unassigned serial reads as 0, the same as a stored serial of 0.
        /// </summary>
        public int RGP_MCC_Numero_Serie_MS { get; set; } // Numero seriale della centralina a cui i registratori sono collegati

        /// <summary>
        /// Points 1 to 120 are plain ints. A new instance holds 0 in every one of them, so a point
        /// that was never assigned reads as 0. A zero here cannot be told apart from a point that
        /// was never filled in. Point n is always the property RGP_IDREG_n. Numbering starts at 1
        /// and there is no point 0, so code that builds the name from a zero-based index must add
        /// 1. For example, index 0 gives RGP_IDREG_1 and index 119 gives RGP_IDREG_120.
        /// </summary>
        public int RGP_IDREG_1 { get; set; } // Id del dispositivo che trasmette i dati punto: 1
        public int RGP_IDREG_2 { get; set; } // Id del dispositivo che trasmette i dati punto: 2
        public int RGP_IDREG_3 { get; set; } // Id del dispositivo che trasmette i dati punto: 3
        public int RGP_IDREG_4 { get; set; } // Id del dispositivo che trasmette i dati punto: 4
        public int RGP_IDREG_5 { get; set; } // Id del dispositivo che trasmette i dati punto: 5
        public int RGP_IDREG_6 { get; set; } // Id del dispositivo che trasmette i dati punto: 6
        public int RGP_IDREG_7 { get; set; } // Id del dispositivo che trasmette i dati punto: 7
        public int RGP_IDREG_8 { get; set; } // Id del dispositivo che trasmette i dati punto: 8
        public int RGP_IDREG_9 { get; set; } // Id del dispositivo che trasmette i dati punto: 9
        public int RGP_IDREG_10 { get; set; } // Id del dispositivo che trasmette i dati punto: 10
        public int RGP_IDREG_11 { get; set; } // Id del dispositivo che trasmette i dati punto: 11
        public int RGP_IDREG_12 { get; set; } // Id del dispositivo che trasmette i dati punto: 12
        public int RGP_IDREG_13 { get; set; } // Id del dispositivo che trasmette i dati punto: 13
        public int RGP_IDREG_14 { get; set; } // Id del dispositivo che trasmette i dati punto: 14
        public int RGP_IDREG_15 { get; set; } // Id del dispositivo che trasmette i dati punto: 15
        public int RGP_IDREG_16 { get; set; } // Id del dispositivo che trasmette i dati punto: 16
        public int RGP_IDREG_17 { get; set; } // Id del dispositivo che trasmette i dati punto: 17
        public int RGP_IDREG_18 { get; set; } // Id del dispositivo che trasmette i dati punto: 18
        public int RGP_IDREG_19 { get; set; } // Id del dispositivo che trasmette i dati punto: 19
        public int RGP_IDREG_20 { get; set; } // Id del dispositivo che trasmette i dati punto: 20
        public int RGP_IDREG_21 { get; set; } // Id del dispositivo che trasmette i dati punto: 21
        public int RGP_IDREG_22 { get; set; } // Id del dispositivo che trasmette i dati punto: 22
        public int RGP_IDREG_23 { get; set; } // Id del dispositivo che trasmette i dati punto: 23
        public int RGP_IDREG_24 { get; set; } // Id del dispositivo che trasmette i dati punto: 24
        public int RGP_IDREG_25 { get; set; } // Id del dispositivo che trasmette i dati punto: 25
        public int RGP_IDREG_26 { get; set; } // Id del dispositivo che trasmette i dati punto: 26
        public int RGP_IDREG_27 { get; set; } // Id del dispositivo che trasmette i dati punto: 27
        public int RGP_IDREG_28 { get; set; } // Id del dispositivo che trasmette i dati punto: 28
        public int RGP_IDREG_29 { get; set; } // Id del dispositivo che trasmette i dati punto: 29
        public int RGP_IDREG_30 { get; set; } // Id del dispositivo che trasmette i dati punto: 30
        public int RGP_IDREG_31 { get; set; } // Id del dispositivo che trasmette i dati punto: 31
        public int RGP_IDREG_32 { get; set; } // Id del dispositivo che trasmette i dati punto: 32
        public int RGP_IDREG_33 { get; set; } // Id del dispositivo che trasmette i dati punto: 33
        public int RGP_IDREG_34 { get; set; } // Id del dispositivo che trasmette i dati punto: 34
        public int RGP_IDREG_35 { get; set; } // Id del dispositivo che trasmette i dati punto: 35
        public int RGP_IDREG_36 { get; set; } // Id del dispositivo che trasmette i dati punto: 36
        public int RGP_IDREG_37 { get; set; } // Id del dispositivo che trasmette i dati punto: 37
        public int RGP_IDREG_38 { get; set; } // Id del dispositivo che trasmette i dati punto: 38
        public int RGP_IDREG_39 { get; set; } // Id del dispositivo che trasmette i dati punto: 39
        public int RGP_IDREG_40 { get; set; } // Id del dispositivo che trasmette i dati punto: 40
        public int RGP_IDREG_41 { get; set; } // Id del dispositivo che trasmette i dati punto: 41
        public int RGP_IDREG_42 { get; set; } // Id del dispositivo che trasmette i dati punto: 42
        public int RGP_IDREG_43 { get; set; } // Id del dispositivo che trasmette i dati punto: 43
        public int RGP_IDREG_44 { get; set; } // Id del dispositivo che trasmette i dati punto: 44
        public int RGP_IDREG_45 { get; set; } // Id del dispositivo che trasmette i dati punto: 45
        public int RGP_IDREG_46 { get; set; } // Id del dispositivo che trasmette i dati punto: 46
        public int RGP_IDREG_47 { get; set; } // Id del dispositivo che trasmette i dati punto: 47
        public int RGP_IDREG_48 { get; set; } // Id del dispositivo che trasmette i dati punto: 48
        public int RGP_IDREG_49 { get; set; } // Id del dispositivo che trasmette i dati punto: 49
        public int RGP_IDREG_50 { get; set; } // Id del dispositivo che trasmette i dati punto: 50
        public int RGP_IDREG_51 { get; set; } // Id del dispositivo che trasmette i dati punto: 51
        public int RGP_IDREG_52 { get; set; } // Id del dispositivo che trasmette i dati punto: 52
        public int RGP_IDREG_53 { get; set; } // Id del dispositivo che trasmette i dati punto: 53
        public int RGP_IDREG_54 { get; set; } // Id del dispositivo che trasmette i dati punto: 54
        public int RGP_IDREG_55 { get; set; } // Id del dispositivo che trasmette i dati punto: 55
        public int RGP_IDREG_56 { get; set; } // Id del dispositivo che trasmette i dati punto: 56
        public int RGP_IDREG_57 { get; set; } // Id del dispositivo che trasmette i dati punto: 57
        public int RGP_IDREG_58 { get; set; } // Id del dispositivo che trasmette i dati punto: 58
        public int RGP_IDREG_59 { get; set; } // Id del dispositivo che trasmette i dati punto: 59
        public int RGP_IDREG_60 { get; set; } // Id del dispositivo che trasmette i dati punto: 60
        public int RGP_IDREG_61 { get; set; } // Id del dispositivo che trasmette i dati punto: 61
        public int RGP_IDREG_62 { get; set; } // Id del dispositivo che trasmette i dati punto: 62
        public int RGP_IDREG_63 { get; set; } // Id del dispositivo che trasmette i dati punto: 63
        public int RGP_IDREG_64 { get; set; } // Id del dispositivo che trasmette i dati punto: 64
        public int RGP_IDREG_65 { get; set; } // Id del dispositivo che trasmette i dati punto: 65
        public int RGP_IDREG_66 { get; set; } // Id del dispositivo che trasmette i dati punto: 66
        public int RGP_IDREG_67 { get; set; } // Id del dispositivo che trasmette i dati punto: 67
        public int RGP_IDREG_68 { get; set; } // Id del dispositivo che trasmette i dati punto: 68
        public int RGP_IDREG_69 { get; set; } // Id del dispositivo che trasmette i dati punto: 69
        public int RGP_IDREG_70 { get; set; } // Id del dispositivo che trasmette i dati punto: 70
        public int RGP_IDREG_71 { get; set; } // Id del dispositivo che trasmette i dati punto: 71
        public int RGP_IDREG_72 { get; set; } // Id del dispositivo che trasmette i dati punto: 72
        public int RGP_IDREG_73 { get; set; } // Id del dispositivo che trasmette i dati punto: 73
        public int RGP_IDREG_74 { get; set; } // Id del dispositivo che trasmette i dati punto: 74
        public int RGP_IDREG_75 { get; set; } // Id del dispositivo che trasmette i dati punto: 75
        public int RGP_IDREG_76 { get; set; } // Id del dispositivo che trasmette i dati punto: 76
        public int RGP_IDREG_77 { get; set; } // Id del dispositivo che trasmette i dati punto: 77
        public int RGP_IDREG_78 { get; set; } // Id del dispositivo che trasmette i dati punto: 78
        public int RGP_IDREG_79 { get; set; } // Id del dispositivo che trasmette i dati punto: 79
        public int RGP_IDREG_80 { get; set; } // Id del dispositivo che trasmette i dati punto: 80
        public int RGP_IDREG_81 { get; set; } // Id del dispositivo che trasmette i dati punto: 81
        public int RGP_IDREG_82 { get; set; } // Id del dispositivo che trasmette i dati punto: 82
        public int RGP_IDREG_83 { get; set; } // Id del dispositivo che trasmette i dati punto: 83
        public int RGP_IDREG_84 { get; set; } // Id del dispositivo che trasmette i dati punto: 84
        public int RGP_IDREG_85 { get; set; } // Id del dispositivo che trasmette i dati punto: 85
        public int RGP_IDREG_86 { get; set; } // Id del dispositivo che trasmette i dati punto: 86
        public int RGP_IDREG_87 { get; set; } // Id del dispositivo che trasmette i dati punto: 87
        public int RGP_IDREG_88 { get; set; } // Id del dispositivo che trasmette i dati punto: 88
        public int RGP_IDREG_89 { get; set; } // Id del dispositivo che trasmette i dati punto: 89
        public int RGP_IDREG_90 { get; set; } // Id del dispositivo che trasmette i dati punto: 90
        public int RGP_IDREG_91 { get; set; } // Id del dispositivo che trasmette i dati punto: 91
        public int RGP_IDREG_92 { get; set; } // Id del dispositivo che trasmette i dati punto: 92
        public int RGP_IDREG_93 { get; set; } // Id del dispositivo che trasmette i dati punto: 93
        public int RGP_IDREG_94 { get; set; } // Id del dispositivo che trasmette i dati punto: 94
        public int RGP_IDREG_95 { get; set; } // Id del dispositivo che trasmette i dati punto: 95
        public int RGP_IDREG_96 { get; set; } // Id del dispositivo che trasmette i dati punto: 96
        public int RGP_IDREG_97 { get; set; } // Id del dispositivo che trasmette i dati punto: 97
        public int RGP_IDREG_98 { get; set; } // Id del dispositivo che trasmette i dati punto: 98
        public int RGP_IDREG_99 { get; set; } // Id del dispositivo che trasmette i dati punto: 99
        public int RGP_IDREG_100 { get; set; } // Id del dispositivo che trasmette i dati punto: 100
        public int RGP_IDREG_101 { get; set; } // Id del dispositivo che trasmette i dati punto: 101
        public int RGP_IDREG_102 { get; set; } // Id del dispositivo che trasmette i dati punto: 102
        public int RGP_IDREG_103 { get; set; } // Id del dispositivo che trasmette i dati punto: 103
        public int RGP_IDREG_104 { get; set; } // Id del dispositivo che trasmette i dati punto: 104
        public int RGP_IDREG_105 { get; set; } // Id del dispositivo che trasmette i dati punto: 105
        public int RGP_IDREG_106 { get; set; } // Id del dispositivo che trasmette i dati punto: 106
        public int RGP_IDREG_107 { get; set; } // Id del dispositivo che trasmette i dati punto: 107
        public int RGP_IDREG_108 { get; set; } // Id del dispositivo che trasmette i dati punto: 108
        public int RGP_IDREG_109 { get; set; } // Id del dispositivo che trasmette i dati punto: 109
        public int RGP_IDREG_110 { get; set; } // Id del dispositivo che trasmette i dati punto: 110
        public int RGP_IDREG_111 { get; set; } // Id del dispositivo che trasmette i dati punto: 111
        public int RGP_IDREG_112 { get; set; } // Id del dispositivo che trasmette i dati punto: 112
        public int RGP_IDREG_113 { get; set; } // Id del dispositivo che trasmette i dati punto: 113
        public int RGP_IDREG_114 { get; set; } // Id del dispositivo che trasmette i dati punto: 114
        public int RGP_IDREG_115 { get; set; } // Id del dispositivo che trasmette i dati punto: 115
        public int RGP_IDREG_116 { get; set; } // Id del dispositivo che trasmette i dati punto: 116
        public int RGP_IDREG_117 { get; set; } // Id del dispositivo che trasmette i dati punto: 117
        public int RGP_IDREG_118 { get; set; } // Id del dispositivo che trasmette i dati punto: 118
        public int RGP_IDREG_119 { get; set; } // Id del dispositivo che trasmette i dati punto: 119
        /// <summary>
        /// Last non-nullable point. Points 1 through 120 make 120 int columns, all of which always
        /// carry a number, even if it is only the default 0.
        /// </summary>
        public int RGP_IDREG_120 { get; set; } // Id del dispositivo che trasmette i dati punto: 120
        /// <summary>
        /// From point 121 on, the type is int?, so null means "no device id for this point" and is
        /// distinct from any stored number, including 0. Code that reads points by number must
        /// handle two shapes. Points 1 to 120 give an int and never null. Points 121 to 500 give an
        /// int? that can be null. Reading RGP_IDREG_121 through reflection returns a null object
        /// when it is unset, and unboxing that null to int throws. Each number from 121 to 500
        /// follows this rule, which makes 380 optional points against 120 required ones. Moving the
        /// boundary changes which points may be empty.
        /// </summary>
        public int? RGP_IDREG_121 { get; set; } // Id del dispositivo che trasmette i dati punto: 121
        public int? RGP_IDREG_122 { get; set; } // Id del dispositivo che trasmette i dati punto: 122
        public int? RGP_IDREG_123 { get; set; } // Id del dispositivo che trasmette i dati punto: 123
        public int? RGP_IDREG_124 { get; set; } // Id del dispositivo che trasmette i dati punto: 124
        public int? RGP_IDREG_125 { get; set; } // Id del dispositivo che trasmette i dati punto: 125
        public int? RGP_IDREG_126 { get; set; } // Id del dispositivo che trasmette i dati punto: 126
        public int? RGP_IDREG_127 { get; set; } // Id del dispositivo che trasmette i dati punto: 127
        public int? RGP_IDREG_128 { get; set; } // Id del dispositivo che trasmette i dati punto: 128
        public int? RGP_IDREG_129 { get; set; } // Id del dispositivo che trasmette i dati punto: 129
        public int? RGP_IDREG_130 { get; set; } // Id del dispositivo che trasmette i dati punto: 130
        public int? RGP_IDREG_131 { get; set; } // Id del dispositivo che trasmette i dati punto: 131
        public int? RGP_IDREG_132 { get; set; } // Id del dispositivo che trasmette i dati punto: 132
        public int? RGP_IDREG_133 { get; set; } // Id del dispositivo che trasmette i dati punto: 133
        public int? RGP_IDREG_134 { get; set; } // Id del dispositivo che trasmette i dati punto: 134
        public int? RGP_IDREG_135 { get; set; } // Id del dispositivo che trasmette i dati punto: 135
        public int? RGP_IDREG_136 { get; set; } // Id del dispositivo che trasmette i dati punto: 136
        public int? RGP_IDREG_137 { get; set; } // Id del dispositivo che trasmette i dati punto: 137
        public int? RGP_IDREG_138 { get; set; } // Id del dispositivo che trasmette i dati punto: 138
        public int? RGP_IDREG_139 { get; set; } // Id del dispositivo che trasmette i dati punto: 139
        public int? RGP_IDREG_140 { get; set; } // Id del dispositivo che trasmette i dati punto: 140
        public int? RGP_IDREG_141 { get; set; } // Id del dispositivo che trasmette i dati punto: 141
        public int? RGP_IDREG_142 { get; set; } // Id del dispositivo che trasmette i dati punto: 142
        public int? RGP_IDREG_143 { get; set; } // Id del dispositivo che trasmette i dati punto: 143
        public int? RGP_IDREG_144 { get; set; } // Id del dispositivo che trasmette i dati punto: 144
        public int? RGP_IDREG_145 { get; set; } // Id del dispositivo che trasmette i dati punto: 145
        public int? RGP_IDREG_146 { get; set; } // Id del dispositivo che trasmette i dati punto: 146
        public int? RGP_IDREG_147 { get; set; } // Id del dispositivo che trasmette i dati punto: 147
        public int? RGP_IDREG_148 { get; set; } // Id del dispositivo che trasmette i dati punto: 148
        public int? RGP_IDREG_149 { get; set; } // Id del dispositivo che trasmette i dati punto: 149
        public int? RGP_IDREG_150 { get; set; } // Id del dispositivo che trasmette i dati punto: 150
        public int? RGP_IDREG_151 { get; set; } // Id del dispositivo che trasmette i dati punto: 151
        public int? RGP_IDREG_152 { get; set; } // Id del dispositivo che trasmette i dati punto: 152
        public int? RGP_IDREG_153 { get; set; } // Id del dispositivo che trasmette i dati punto: 153
        public int? RGP_IDREG_154 { get; set; } // Id del dispositivo che trasmette i dati punto: 154
        public int? RGP_IDREG_155 { get; set; } // Id del dispositivo che trasmette i dati punto: 155
        public int? RGP_IDREG_156 { get; set; } // Id del dispositivo che trasmette i dati punto: 156
        public int? RGP_IDREG_157 { get; set; } // Id del dispositivo che trasmette i dati punto: 157
        public int? RGP_IDREG_158 { get; set; } // Id del dispositivo che trasmette i dati punto: 158
        public int? RGP_IDREG_159 { get; set; } // Id del dispositivo che trasmette i dati punto: 159
        public int? RGP_IDREG_160 { get; set; } // Id del dispositivo che trasmette i dati punto: 160
        public int? RGP_IDREG_161 { get; set; } // Id del dispositivo che trasmette i dati punto: 161
        public int? RGP_IDREG_162 { get; set; } // Id del dispositivo che trasmette i dati punto: 162
        public int? RGP_IDREG_163 { get; set; } // Id del dispositivo che trasmette i dati punto: 163
        public int? RGP_IDREG_164 { get; set; } // Id del dispositivo che trasmette i dati punto: 164
        public int? RGP_IDREG_165 { get; set; } // Id del dispositivo che trasmette i dati punto: 165
        public int? RGP_IDREG_166 { get; set; } // Id del dispositivo che trasmette i dati punto: 166
        public int? RGP_IDREG_167 { get; set; } // Id del dispositivo che trasmette i dati punto: 167
        public int? RGP_IDREG_168 { get; set; } // Id del dispositivo che trasmette i dati punto: 168
        public int? RGP_IDREG_169 { get; set; } // Id del dispositivo che trasmette i dati punto: 169
        public int? RGP_IDREG_170 { get; set; } // Id del dispositivo che trasmette i dati punto: 170
        public int? RGP_IDREG_171 { get; set; } // Id del dispositivo che trasmette i dati punto: 171
        public int? RGP_IDREG_172 { get; set; } // Id del dispositivo che trasmette i dati punto: 172
        public int? RGP_IDREG_173 { get; set; } // Id del dispositivo che trasmette i dati punto: 173
        public int? RGP_IDREG_174 { get; set; } // Id del dispositivo che trasmette i dati punto: 174
        public int? RGP_IDREG_175 { get; set; } // Id del dispositivo che trasmette i dati punto: 175
        public int? RGP_IDREG_176 { get; set; } // Id del dispositivo che trasmette i dati punto: 176
        public int? RGP_IDREG_177 { get; set; } // Id del dispositivo che trasmette i dati punto: 177
        public int? RGP_IDREG_178 { get; set; } // Id del dispositivo che trasmette i dati punto: 178
        public int? RGP_IDREG_179 { get; set; } // Id del dispositivo che trasmette i dati punto: 179
        public int? RGP_IDREG_180 { get; set; } // Id del dispositivo che trasmette i dati punto: 180
        public int? RGP_IDREG_181 { get; set; } // Id del dispositivo che trasmette i dati punto: 181
        public int? RGP_IDREG_182 { get; set; } // Id del dispositivo che trasmette i dati punto: 182
        public int? RGP_IDREG_183 { get; set; } // Id del dispositivo che trasmette i dati punto: 183
        public int? RGP_IDREG_184 { get; set; } // Id del dispositivo che trasmette i dati punto: 184
        public int? RGP_IDREG_185 { get; set; } // Id del dispositivo che trasmette i dati punto: 185
        public int? RGP_IDREG_186 { get; set; } // Id del dispositivo che trasmette i dati punto: 186
        public int? RGP_IDREG_187 { get; set; } // Id del dispositivo che trasmette i dati punto: 187
        public int? RGP_IDREG_188 { get; set; } // Id del dispositivo che trasmette i dati punto: 188
        public int? RGP_IDREG_189 { get; set; } // Id del dispositivo che trasmette i dati punto: 189
        public int? RGP_IDREG_190 { get; set; } // Id del dispositivo che trasmette i dati punto: 190
        public int? RGP_IDREG_191 { get; set; } // Id del dispositivo che trasmette i dati punto: 191
        public int? RGP_IDREG_192 { get; set; } // Id del dispositivo che trasmette i dati punto: 192
        public int? RGP_IDREG_193 { get; set; } // Id del dispositivo che trasmette i dati punto: 193
        public int? RGP_IDREG_194 { get; set; } // Id del dispositivo che trasmette i dati punto: 194
        public int? RGP_IDREG_195 { get; set; } // Id del dispositivo che trasmette i dati punto: 195
        public int? RGP_IDREG_196 { get; set; } // Id del dispositivo che trasmette i dati punto: 196
        public int? RGP_IDREG_197 { get; set; } // Id del dispositivo che trasmette i dati punto: 197
        public int? RGP_IDREG_198 { get; set; } // Id del dispositivo che trasmette i dati punto: 198
        public int? RGP_IDREG_199 { get; set; } // Id del dispositivo che trasmette i dati punto: 199
        public int? RGP_IDREG_200 { get; set; } // Id del dispositivo che trasmette i dati punto: 200

        public int? RGP_IDREG_201 { get; set; } // Id del dispositivo che trasmette i dati punto: 201
        public int? RGP_IDREG_202 { get; set; } // Id del dispositivo che trasmette i dati punto: 202
        public int? RGP_IDREG_203 { get; set; } // Id del dispositivo che trasmette i dati punto: 203
        public int? RGP_IDREG_204 { get; set; } // Id del dispositivo che trasmette i dati punto: 204
        public int? RGP_IDREG_205 { get; set; } // Id del dispositivo che trasmette i dati punto: 205
        public int? RGP_IDREG_206 { get; set; } // Id del dispositivo che trasmette i dati punto: 206
        public int? RGP_IDREG_207 { get; set; } // Id del dispositivo che trasmette i dati punto: 207
        public int? RGP_IDREG_208 { get; set; } // Id del dispositivo che trasmette i dati punto: 208
        public int? RGP_IDREG_209 { get; set; } // Id del dispositivo che trasmette i dati punto: 209
        public int? RGP_IDREG_210 { get; set; } // Id del dispositivo che trasmette i dati punto: 210
        public int? RGP_IDREG_211 { get; set; } // Id del dispositivo che trasmette i dati punto: 211
        public int? RGP_IDREG_212 { get; set; } // Id del dispositivo che trasmette i dati punto: 212
        public int? RGP_IDREG_213 { get; set; } // Id del dispositivo che trasmette i dati punto: 213
        public int? RGP_IDREG_214 { get; set; } // Id del dispositivo che trasmette i dati punto: 214
        public int? RGP_IDREG_215 { get; set; } // Id del dispositivo che trasmette i dati punto: 215
        public int? RGP_IDREG_216 { get; set; } // Id del dispositivo che trasmette i dati punto: 216
        public int? RGP_IDREG_217 { get; set; } // Id del dispositivo che trasmette i dati punto: 217
        public int? RGP_IDREG_218 { get; set; } // Id del dispositivo che trasmette i dati punto: 218
        public int? RGP_IDREG_219 { get; set; } // Id del dispositivo che trasmette i dati punto: 219
        public int? RGP_IDREG_220 { get; set; } // Id del dispositivo che trasmette i dati punto: 220
        public int? RGP_IDREG_221 { get; set; } // Id del dispositivo che trasmette i dati punto: 221
        public int? RGP_IDREG_222 { get; set; } // Id del dispositivo che trasmette i dati punto: 222
        public int? RGP_IDREG_223 { get; set; } // Id del dispositivo che trasmette i dati punto: 223
        public int? RGP_IDREG_224 { get; set; } // Id del dispositivo che trasmette i dati punto: 224
        public int? RGP_IDREG_225 { get; set; } // Id del dispositivo che trasmette i dati punto: 225
        public int? RGP_IDREG_226 { get; set; } // Id del dispositivo che trasmette i dati punto: 226
        public int? RGP_IDREG_227 { get; set; } // Id del dispositivo che trasmette i dati punto: 227
        public int? RGP_IDREG_228 { get; set; } // Id del dispositivo che trasmette i dati punto: 228
        public int? RGP_IDREG_229 { get; set; } // Id del dispositivo che trasmette i dati punto: 229
        public int? RGP_IDREG_230 { get; set; } // Id del dispositivo che trasmette i dati punto: 230
        public int? RGP_IDREG_231 { get; set; } // Id del dispositivo che trasmette i dati punto: 231
        public int? RGP_IDREG_232 { get; set; } // Id del dispositivo che trasmette i dati punto: 232
        public int? RGP_IDREG_233 { get; set; } // Id del dispositivo che trasmette i dati punto: 233
        public int? RGP_IDREG_234 { get; set; } // Id del dispositivo che trasmette i dati punto: 234
        public int? RGP_IDREG_235 { get; set; } // Id del dispositivo che trasmette i dati punto: 235
        public int? RGP_IDREG_236 { get; set; } // Id del dispositivo che trasmette i dati punto: 236
        public int? RGP_IDREG_237 { get; set; } // Id del dispositivo che trasmette i dati punto: 237
        public int? RGP_IDREG_238 { get; set; } // Id del dispositivo che trasmette i dati punto: 238
        public int? RGP_IDREG_239 { get; set; } // Id del dispositivo che trasmette i dati punto: 239
        public int? RGP_IDREG_240 { get; set; } // Id del dispositivo che trasmette i dati punto: 240
        public int? RGP_IDREG_241 { get; set; } // Id del dispositivo che trasmette i dati punto: 241
        public int? RGP_IDREG_242 { get; set; } // Id del dispositivo che trasmette i dati punto: 242
        public int? RGP_IDREG_243 { get; set; } // Id del dispositivo che trasmette i dati punto: 243
        public int? RGP_IDREG_244 { get; set; } // Id del dispositivo che trasmette i dati punto: 244
        public int? RGP_IDREG_245 { get; set; } // Id del dispositivo che trasmette i dati punto: 245
        public int? RGP_IDREG_246 { get; set; } // Id del dispositivo che trasmette i dati punto: 246
        public int? RGP_IDREG_247 { get; set; } // Id del dispositivo che trasmette i dati punto: 247
        public int? RGP_IDREG_248 { get; set; } // Id del dispositivo che trasmette i dati punto: 248
        public int? RGP_IDREG_249 { get; set; } // Id del dispositivo che trasmette i dati punto: 249
        public int? RGP_IDREG_250 { get; set; } // Id del dispositivo che trasmette i dati punto: 250
        public int? RGP_IDREG_251 { get; set; } // Id del dispositivo che trasmette i dati punto: 251
        public int? RGP_IDREG_252 { get; set; } // Id del dispositivo che trasmette i dati punto: 252
        public int? RGP_IDREG_253 { get; set; } // Id del dispositivo che trasmette i dati punto: 253
        public int? RGP_IDREG_254 { get; set; } // Id del dispositivo che trasmette i dati punto: 254
        public int? RGP_IDREG_255 { get; set; } // Id del dispositivo che trasmette i dati punto: 255
        public int? RGP_IDREG_256 { get; set; } // Id del dispositivo che trasmette i dati punto: 256
        public int? RGP_IDREG_257 { get; set; } // Id del dispositivo che trasmette i dati punto: 257
        public int? RGP_IDREG_258 { get; set; } // Id del dispositivo che trasmette i dati punto: 258
        public int? RGP_IDREG_259 { get; set; } // Id del dispositivo che trasmette i dati punto: 259
        public int? RGP_IDREG_260 { get; set; } // Id del dispositivo che trasmette i dati punto: 260
        public int? RGP_IDREG_261 { get; set; } // Id del dispositivo che trasmette i dati punto: 261
        public int? RGP_IDREG_262 { get; set; } // Id del dispositivo che trasmette i dati punto: 262
        public int? RGP_IDREG_263 { get; set; } // Id del dispositivo che trasmette i dati punto: 263
        public int? RGP_IDREG_264 { get; set; } // Id del dispositivo che trasmette i dati punto: 264
        public int? RGP_IDREG_265 { get; set; } // Id del dispositivo che trasmette i dati punto: 265
        public int? RGP_IDREG_266 { get; set; } // Id del dispositivo che trasmette i dati punto: 266
        public int? RGP_IDREG_267 { get; set; } // Id del dispositivo che trasmette i dati punto: 267
        public int? RGP_IDREG_268 { get; set; } // Id del dispositivo che trasmette i dati punto: 268
        public int? RGP_IDREG_269 { get; set; } // Id del dispositivo che trasmette i dati punto: 269
        public int? RGP_IDREG_270 { get; set; } // Id del dispositivo che trasmette i dati punto: 270
        public int? RGP_IDREG_271 { get; set; } // Id del dispositivo che trasmette i dati punto: 271
        public int? RGP_IDREG_272 { get; set; } // Id del dispositivo che trasmette i dati punto: 272
        public int? RGP_IDREG_273 { get; set; } // Id del dispositivo che trasmette i dati punto: 273
        public int? RGP_IDREG_274 { get; set; } // Id del dispositivo che trasmette i dati punto: 274
        public int? RGP_IDREG_275 { get; set; } // Id del dispositivo che trasmette i dati punto: 275
        public int? RGP_IDREG_276 { get; set; } // Id del dispositivo che trasmette i dati punto: 276
        public int? RGP_IDREG_277 { get; set; } // Id del dispositivo che trasmette i dati punto: 277
        public int? RGP_IDREG_278 { get; set; } // Id del dispositivo che trasmette i dati punto: 278
        public int? RGP_IDREG_279 { get; set; } // Id del dispositivo che trasmette i dati punto: 279
        public int? RGP_IDREG_280 { get; set; } // Id del dispositivo che trasmette i dati punto: 280
        public int? RGP_IDREG_281 { get; set; } // Id del dispositivo che trasmette i dati punto: 281
        public int? RGP_IDREG_282 { get; set; } // Id del dispositivo che trasmette i dati punto: 282
        public int? RGP_IDREG_283 { get; set; } // Id del dispositivo che trasmette i dati punto: 283
        public int? RGP_IDREG_284 { get; set; } // Id del dispositivo che trasmette i dati punto: 284
        public int? RGP_IDREG_285 { get; set; } // Id del dispositivo che trasmette i dati punto: 285
        public int? RGP_IDREG_286 { get; set; } // Id del dispositivo che trasmette i dati punto: 286
        public int? RGP_IDREG_287 { get; set; } // Id del dispositivo che trasmette i dati punto: 287
        public int? RGP_IDREG_288 { get; set; } // Id del dispositivo che trasmette i dati punto: 288
        public int? RGP_IDREG_289 { get; set; } // Id del dispositivo che trasmette i dati punto: 289
        public int? RGP_IDREG_290 { get; set; } // Id del dispositivo che trasmette i dati punto: 290
        public int? RGP_IDREG_291 { get; set; } // Id del dispositivo che trasmette i dati punto: 291
        public int? RGP_IDREG_292 { get; set; } // Id del dispositivo che trasmette i dati punto: 292
        public int? RGP_IDREG_293 { get; set; } // Id del dispositivo che trasmette i dati punto: 293
        public int? RGP_IDREG_294 { get; set; } // Id del dispositivo che trasmette i dati punto: 294
        public int? RGP_IDREG_295 { get; set; } // Id del dispositivo che trasmette i dati punto: 295
        public int? RGP_IDREG_296 { get; set; } // Id del dispositivo che trasmette i dati punto: 296
        public int? RGP_IDREG_297 { get; set; } // Id del dispositivo che trasmette i dati punto: 297
        public int? RGP_IDREG_298 { get; set; } // Id del dispositivo che trasmette i dati punto: 298
        public int? RGP_IDREG_299 { get; set; } // Id del dispositivo che trasmette i dati punto: 299
        public int? RGP_IDREG_300 { get; set; } // Id del dispositivo che trasmette i dati punto: 300
        public int? RGP_IDREG_301 { get; set; } // Id del dispositivo che trasmette i dati punto: 301
        public int? RGP_IDREG_302 { get; set; } // Id del dispositivo che trasmette i dati punto: 302
        public int? RGP_IDREG_303 { get; set; } // Id del dispositivo che trasmette i dati punto: 303
        public int? RGP_IDREG_304 { get; set; } // Id del dispositivo che trasmette i dati punto: 304
        public int? RGP_IDREG_305 { get; set; } // Id del dispositivo che trasmette i dati punto: 305
        public int? RGP_IDREG_306 { get; set; } // Id del dispositivo che trasmette i dati punto: 306
        public int? RGP_IDREG_307 { get; set; } // Id del dispositivo che trasmette i dati punto: 307
        public int? RGP_IDREG_308 { get; set; } // Id del dispositivo che trasmette i dati punto: 308
        public int? RGP_IDREG_309 { get; set; } // Id del dispositivo che trasmette i dati punto: 309
        public int? RGP_IDREG_310 { get; set; } // Id del dispositivo che trasmette i dati punto: 310
        public int? RGP_IDREG_311 { get; set; } // Id del dispositivo che trasmette i dati punto: 311
        public int? RGP_IDREG_312 { get; set; } // Id del dispositivo che trasmette i dati punto: 312
        public int? RGP_IDREG_313 { get; set; } // Id del dispositivo che trasmette i dati punto: 313
        public int? RGP_IDREG_314 { get; set; } // Id del dispositivo che trasmette i dati punto: 314
        public int? RGP_IDREG_315 { get; set; } // Id del dispositivo che trasmette i dati punto: 315
        public int? RGP_IDREG_316 { get; set; } // Id del dispositivo che trasmette i dati punto: 316
        public int? RGP_IDREG_317 { get; set; } // Id del dispositivo che trasmette i dati punto: 317
        public int? RGP_IDREG_318 { get; set; } // Id del dispositivo che trasmette i dati punto: 318
        public int? RGP_IDREG_319 { get; set; } // Id del dispositivo che trasmette i dati punto: 319
        public int? RGP_IDREG_320 { get; set; } // Id del dispositivo che trasmette i dati punto: 320
        public int? RGP_IDREG_321 { get; set; } // Id del dispositivo che trasmette i dati punto: 321
        public int? RGP_IDREG_322 { get; set; } // Id del dispositivo che trasmette i dati punto: 322
        public int? RGP_IDREG_323 { get; set; } // Id del dispositivo che trasmette i dati punto: 323
        public int? RGP_IDREG_324 { get; set; } // Id del dispositivo che trasmette i dati punto: 324
        public int? RGP_IDREG_325 { get; set; } // Id del dispositivo che trasmette i dati punto: 325
        public int? RGP_IDREG_326 { get; set; } // Id del dispositivo che trasmette i dati punto: 326
        public int? RGP_IDREG_327 { get; set; } // Id del dispositivo che trasmette i dati punto: 327
        public int? RGP_IDREG_328 { get; set; } // Id del dispositivo che trasmette i dati punto: 328
        public int? RGP_IDREG_329 { get; set; } // Id del dispositivo che trasmette i dati punto: 329
        public int? RGP_IDREG_330 { get; set; } // Id del dispositivo che trasmette i dati punto: 330
        public int? RGP_IDREG_331 { get; set; } // Id del dispositivo che trasmette i dati punto: 331
        public int? RGP_IDREG_332 { get; set; } // Id del dispositivo che trasmette i dati punto: 332
        public int? RGP_IDREG_333 { get; set; } // Id del dispositivo che trasmette i dati punto: 333
        public int? RGP_IDREG_334 { get; set; } // Id del dispositivo che trasmette i dati punto: 334
        public int? RGP_IDREG_335 { get; set; } // Id del dispositivo che trasmette i dati punto: 335
        public int? RGP_IDREG_336 { get; set; } // Id del dispositivo che trasmette i dati punto: 336
        public int? RGP_IDREG_337 { get; set; } // Id del dispositivo che trasmette i dati punto: 337
        public int? RGP_IDREG_338 { get; set; } // Id del dispositivo che trasmette i dati punto: 338
        public int? RGP_IDREG_339 { get; set; } // Id del dispositivo che trasmette i dati punto: 339
        public int? RGP_IDREG_340 { get; set; } // Id del dispositivo che trasmette i dati punto: 340
        public int? RGP_IDREG_341 { get; set; } // Id del dispositivo che trasmette i dati punto: 341
        public int? RGP_IDREG_342 { get; set; } // Id del dispositivo che trasmette i dati punto: 342
        public int? RGP_IDREG_343 { get; set; } // Id del dispositivo che trasmette i dati punto: 343
        public int? RGP_IDREG_344 { get; set; } // Id del dispositivo che trasmette i dati punto: 344
        public int? RGP_IDREG_345 { get; set; } // Id del dispositivo che trasmette i dati punto: 345
        public int? RGP_IDREG_346 { get; set; } // Id del dispositivo che trasmette i dati punto: 346
        public int? RGP_IDREG_347 { get; set; } // Id del dispositivo che trasmette i dati punto: 347
        public int? RGP_IDREG_348 { get; set; } // Id del dispositivo che trasmette i dati punto: 348
        public int? RGP_IDREG_349 { get; set; } // Id del dispositivo che trasmette i dati punto: 349
        public int? RGP_IDREG_350 { get; set; } // Id del dispositivo che trasmette i dati punto: 350
        public int? RGP_IDREG_351 { get; set; } // Id del dispositivo che trasmette i dati punto: 351
        public int? RGP_IDREG_352 { get; set; } // Id del dispositivo che trasmette i dati punto: 352
        public int? RGP_IDREG_353 { get; set; } // Id del dispositivo che trasmette i dati punto: 353
        public int? RGP_IDREG_354 { get; set; } // Id del dispositivo che trasmette i dati punto: 354
        public int? RGP_IDREG_355 { get; set; } // Id del dispositivo che trasmette i dati punto: 355
        public int? RGP_IDREG_356 { get; set; } // Id del dispositivo che trasmette i dati punto: 356
        public int? RGP_IDREG_357 { get; set; } // Id del dispositivo che trasmette i dati punto: 357
        public int? RGP_IDREG_358 { get; set; } // Id del dispositivo che trasmette i dati punto: 358
        public int? RGP_IDREG_359 { get; set; } // Id del dispositivo che trasmette i dati punto: 359
        public int? RGP_IDREG_360 { get; set; } // Id del dispositivo che trasmette i dati punto: 360
        public int? RGP_IDREG_361 { get; set; } // Id del dispositivo che trasmette i dati punto: 361
        public int? RGP_IDREG_362 { get; set; } // Id del dispositivo che trasmette i dati punto: 362
        public int? RGP_IDREG_363 { get; set; } // Id del dispositivo che trasmette i dati punto: 363
        public int? RGP_IDREG_364 { get; set; } // Id del dispositivo che trasmette i dati punto: 364
        public int? RGP_IDREG_365 { get; set; } // Id del dispositivo che trasmette i dati punto: 365
        public int? RGP_IDREG_366 { get; set; } // Id del dispositivo che trasmette i dati punto: 366
        public int? RGP_IDREG_367 { get; set; } // Id del dispositivo che trasmette i dati punto: 367
        public int? RGP_IDREG_368 { get; set; } // Id del dispositivo che trasmette i dati punto: 368
        public int? RGP_IDREG_369 { get; set; } // Id del dispositivo che trasmette i dati punto: 369
        public int? RGP_IDREG_370 { get; set; } // Id del dispositivo che trasmette i dati punto: 370
        public int? RGP_IDREG_371 { get; set; } // Id del dispositivo che trasmette i dati punto: 371
        public int? RGP_IDREG_372 { get; set; } // Id del dispositivo che trasmette i dati punto: 372
        public int? RGP_IDREG_373 { get; set; } // Id del dispositivo che trasmette i dati punto: 373
        public int? RGP_IDREG_374 { get; set; } // Id del dispositivo che trasmette i dati punto: 374
        public int? RGP_IDREG_375 { get; set; } // Id del dispositivo che trasmette i dati punto: 375
        public int? RGP_IDREG_376 { get; set; } // Id del dispositivo che trasmette i dati punto: 376
        public int? RGP_IDREG_377 { get; set; } // Id del dispositivo che trasmette i dati punto: 377
        public int? RGP_IDREG_378 { get; set; } // Id del dispositivo che trasmette i dati punto: 378
        public int? RGP_IDREG_379 { get; set; } // Id del dispositivo che trasmette i dati punto: 379
        public int? RGP_IDREG_380 { get; set; } // Id del dispositivo che trasmette i dati punto: 380
        public int? RGP_IDREG_381 { get; set; } // Id del dispositivo che trasmette i dati punto: 381
        public int? RGP_IDREG_382 { get; set; } // Id del dispositivo che trasmette i dati punto: 382
        public int? RGP_IDREG_383 { get; set; } // Id del dispositivo che trasmette i dati punto: 383
        public int? RGP_IDREG_384 { get; set; } // Id del dispositivo che trasmette i dati punto: 384
        public int? RGP_IDREG_385 { get; set; } // Id del dispositivo che trasmette i dati punto: 385
        public int? RGP_IDREG_386 { get; set; } // Id del dispositivo che trasmette i dati punto: 386
        public int? RGP_IDREG_387 { get; set; } // Id del dispositivo che trasmette i dati punto: 387
        public int? RGP_IDREG_388 { get; set; } // Id del dispositivo che trasmette i dati punto: 388
        public int? RGP_IDREG_389 { get; set; } // Id del dispositivo che trasmette i dati punto: 389
        public int? RGP_IDREG_390 { get; set; } // Id del dispositivo che trasmette i dati punto: 390
        public int? RGP_IDREG_391 { get; set; } // Id del dispositivo che trasmette i dati punto: 391
        public int? RGP_IDREG_392 { get; set; } // Id del dispositivo che trasmette i dati punto: 392
        public int? RGP_IDREG_393 { get; set; } // Id del dispositivo che trasmette i dati punto: 393
        public int? RGP_IDREG_394 { get; set; } // Id del dispositivo che trasmette i dati punto: 394
        public int? RGP_IDREG_395 { get; set; } // Id del dispositivo che trasmette i dati punto: 395
        public int? RGP_IDREG_396 { get; set; } // Id del dispositivo che trasmette i dati punto: 396
        public int? RGP_IDREG_397 { get; set; } // Id del dispositivo che trasmette i dati punto: 397
        public int? RGP_IDREG_398 { get; set; } // Id del dispositivo che trasmette i dati punto: 398
        public int? RGP_IDREG_399 { get; set; } // Id del dispositivo che trasmette i dati punto: 399
        public int? RGP_IDREG_400 { get; set; } // Id del dispositivo che trasmette i dati punto: 400
        public int? RGP_IDREG_401 { get; set; } // Id del dispositivo che trasmette i dati punto: 401
        public int? RGP_IDREG_402 { get; set; } // Id del dispositivo che trasmette i dati punto: 402
        public int? RGP_IDREG_403 { get; set; } // Id del dispositivo che trasmette i dati punto: 403
        public int? RGP_IDREG_404 { get; set; } // Id del dispositivo che trasmette i dati punto: 404
        public int? RGP_IDREG_405 { get; set; } // Id del dispositivo che trasmette i dati punto: 405
        public int? RGP_IDREG_406 { get; set; } // Id del dispositivo che trasmette i dati punto: 406
        public int? RGP_IDREG_407 { get; set; } // Id del dispositivo che trasmette i dati punto: 407
        public int? RGP_IDREG_408 { get; set; } // Id del dispositivo che trasmette i dati punto: 408
        public int? RGP_IDREG_409 { get; set; } // Id del dispositivo che trasmette i dati punto: 409
        public int? RGP_IDREG_410 { get; set; } // Id del dispositivo che trasmette i dati punto: 410
        public int? RGP_IDREG_411 { get; set; } // Id del dispositivo che trasmette i dati punto: 411
        public int? RGP_IDREG_412 { get; set; } // Id del dispositivo che trasmette i dati punto: 412
        public int? RGP_IDREG_413 { get; set; } // Id del dispositivo che trasmette i dati punto: 413
        public int? RGP_IDREG_414 { get; set; } // Id del dispositivo che trasmette i dati punto: 414
        public int? RGP_IDREG_415 { get; set; } // Id del dispositivo che trasmette i dati punto: 415
        public int? RGP_IDREG_416 { get; set; } // Id del dispositivo che trasmette i dati punto: 416
        public int? RGP_IDREG_417 { get; set; } // Id del dispositivo che trasmette i dati punto: 417
        public int? RGP_IDREG_418 { get; set; } // Id del dispositivo che trasmette i dati punto: 418
        public int? RGP_IDREG_419 { get; set; } // Id del dispositivo che trasmette i dati punto: 419
        public int? RGP_IDREG_420 { get; set; } // Id del dispositivo che trasmette i dati punto: 420
        public int? RGP_IDREG_421 { get; set; } // Id del dispositivo che trasmette i dati punto: 421
        public int? RGP_IDREG_422 { get; set; } // Id del dispositivo che trasmette i dati punto: 422
        public int? RGP_IDREG_423 { get; set; } // Id del dispositivo che trasmette i dati punto: 423
        public int? RGP_IDREG_424 { get; set; } // Id del dispositivo che trasmette i dati punto: 424
        public int? RGP_IDREG_425 { get; set; } // Id del dispositivo che trasmette i dati punto: 425
        public int? RGP_IDREG_426 { get; set; } // Id del dispositivo che trasmette i dati punto: 426
        public int? RGP_IDREG_427 { get; set; } // Id del dispositivo che trasmette i dati punto: 427
        public int? RGP_IDREG_428 { get; set; } // Id del dispositivo che trasmette i dati punto: 428
        public int? RGP_IDREG_429 { get; set; } // Id del dispositivo che trasmette i dati punto: 429
        public int? RGP_IDREG_430 { get; set; } // Id del dispositivo che trasmette i dati punto: 430
        public int? RGP_IDREG_431 { get; set; } // Id del dispositivo che trasmette i dati punto: 431
        public int? RGP_IDREG_432 { get; set; } // Id del dispositivo che trasmette i dati punto: 432
        public int? RGP_IDREG_433 { get; set; } // Id del dispositivo che trasmette i dati punto: 433
        public int? RGP_IDREG_434 { get; set; } // Id del dispositivo che trasmette i dati punto: 434
        public int? RGP_IDREG_435 { get; set; } // Id del dispositivo che trasmette i dati punto: 435
        public int? RGP_IDREG_436 { get; set; } // Id del dispositivo che trasmette i dati punto: 436
        public int? RGP_IDREG_437 { get; set; } // Id del dispositivo che trasmette i dati punto: 437
        public int? RGP_IDREG_438 { get; set; } // Id del dispositivo che trasmette i dati punto: 438
        public int? RGP_IDREG_439 { get; set; } // Id del dispositivo che trasmette i dati punto: 439
        public int? RGP_IDREG_440 { get; set; } // Id del dispositivo che trasmette i dati punto: 440
        public int? RGP_IDREG_441 { get; set; } // Id del dispositivo che trasmette i dati punto: 441
        public int? RGP_IDREG_442 { get; set; } // Id del dispositivo che trasmette i dati punto: 442
        public int? RGP_IDREG_443 { get; set; } // Id del dispositivo che trasmette i dati punto: 443
        public int? RGP_IDREG_444 { get; set; } // Id del dispositivo che trasmette i dati punto: 444
        public int? RGP_IDREG_445 { get; set; } // Id del dispositivo che trasmette i dati punto: 445
        public int? RGP_IDREG_446 { get; set; } // Id del dispositivo che trasmette i dati punto: 446
        public int? RGP_IDREG_447 { get; set; } // Id del dispositivo che trasmette i dati punto: 447
        public int? RGP_IDREG_448 { get; set; } // Id del dispositivo che trasmette i dati punto: 448
        public int? RGP_IDREG_449 { get; set; } // Id del dispositivo che trasmette i dati punto: 449
        public int? RGP_IDREG_450 { get; set; } // Id del dispositivo che trasmette i dati punto: 450
        public int? RGP_IDREG_451 { get; set; } // Id del dispositivo che trasmette i dati punto: 451
        public int? RGP_IDREG_452 { get; set; } // Id del dispositivo che trasmette i dati punto: 452
        public int? RGP_IDREG_453 { get; set; } // Id del dispositivo che trasmette i dati punto: 453
        public int? RGP_IDREG_454 { get; set; } // Id del dispositivo che trasmette i dati punto: 454
        public int? RGP_IDREG_455 { get; set; } // Id del dispositivo che trasmette i dati punto: 455
        public int? RGP_IDREG_456 { get; set; } // Id del dispositivo che trasmette i dati punto: 456
        public int? RGP_IDREG_457 { get; set; } // Id del dispositivo che trasmette i dati punto: 457
        public int? RGP_IDREG_458 { get; set; } // Id del dispositivo che trasmette i dati punto: 458
        public int? RGP_IDREG_459 { get; set; } // Id del dispositivo che trasmette i dati punto: 459
        public int? RGP_IDREG_460 { get; set; } // Id del dispositivo che trasmette i dati punto: 460
        public int? RGP_IDREG_461 { get; set; } // Id del dispositivo che trasmette i dati punto: 461
        public int? RGP_IDREG_462 { get; set; } // Id del dispositivo che trasmette i dati punto: 462
        public int? RGP_IDREG_463 { get; set; } // Id del dispositivo che trasmette i dati punto: 463
        public int? RGP_IDREG_464 { get; set; } // Id del dispositivo che trasmette i dati punto: 464
        public int? RGP_IDREG_465 { get; set; } // Id del dispositivo che trasmette i dati punto: 465
        public int? RGP_IDREG_466 { get; set; } // Id del dispositivo che trasmette i dati punto: 466
        public int? RGP_IDREG_467 { get; set; } // Id del dispositivo che trasmette i dati punto: 467
        public int? RGP_IDREG_468 { get; set; } // Id del dispositivo che trasmette i dati punto: 468
        public int? RGP_IDREG_469 { get; set; } // Id del dispositivo che trasmette i dati punto: 469
        public int? RGP_IDREG_470 { get; set; } // Id del dispositivo che trasmette i dati punto: 470
        public int? RGP_IDREG_471 { get; set; } // Id del dispositivo che trasmette i dati punto: 471
        public int? RGP_IDREG_472 { get; set; } // Id del dispositivo che trasmette i dati punto: 472
        public int? RGP_IDREG_473 { get; set; } // Id del dispositivo che trasmette i dati punto: 473
        public int? RGP_IDREG_474 { get; set; } // Id del dispositivo che trasmette i dati punto: 474
        public int? RGP_IDREG_475 { get; set; } // Id del dispositivo che trasmette i dati punto: 475
        public int? RGP_IDREG_476 { get; set; } // Id del dispositivo che trasmette i dati punto: 476
        public int? RGP_IDREG_477 { get; set; } // Id del dispositivo che trasmette i dati punto: 477
        public int? RGP_IDREG_478 { get; set; } // Id del dispositivo che trasmette i dati punto: 478
        public int? RGP_IDREG_479 { get; set; } // Id del dispositivo che trasmette i dati punto: 479
        public int? RGP_IDREG_480 { get; set; } // Id del dispositivo che trasmette i dati punto: 480
        public int? RGP_IDREG_481 { get; set; } // Id del dispositivo che trasmette i dati punto: 481
        public int? RGP_IDREG_482 { get; set; } // Id del dispositivo che trasmette i dati punto: 482
        public int? RGP_IDREG_483 { get; set; } // Id del dispositivo che trasmette i dati punto: 483
        public int? RGP_IDREG_484 { get; set; } // Id del dispositivo che trasmette i dati punto: 484
        public int? RGP_IDREG_485 { get; set; } // Id del dispositivo che trasmette i dati punto: 485
        public int? RGP_IDREG_486 { get; set; } // Id del dispositivo che trasmette i dati punto: 486
        public int? RGP_IDREG_487 { get; set; } // Id del dispositivo che trasmette i dati punto: 487
        public int? RGP_IDREG_488 { get; set; } // Id del dispositivo che trasmette i dati punto: 488
        public int? RGP_IDREG_489 { get; set; } // Id del dispositivo che trasmette i dati punto: 489
        public int? RGP_IDREG_490 { get; set; } // Id del dispositivo che trasmette i dati punto: 490
        public int? RGP_IDREG_491 { get; set; } // Id del dispositivo che trasmette i dati punto: 491
        public int? RGP_IDREG_492 { get; set; } // Id del dispositivo che trasmette i dati punto: 492
        public int? RGP_IDREG_493 { get; set; } // Id del dispositivo che trasmette i dati punto: 493
        public int? RGP_IDREG_494 { get; set; } // Id del dispositivo che trasmette i dati punto: 494
        public int? RGP_IDREG_495 { get; set; } // Id del dispositivo che trasmette i dati punto: 495
        public int? RGP_IDREG_496 { get; set; } // Id del dispositivo che trasmette i dati punto: 496
        public int? RGP_IDREG_497 { get; set; } // Id del dispositivo che trasmette i dati punto: 497
        public int? RGP_IDREG_498 { get; set; } // Id del dispositivo che trasmette i dati punto: 498
        public int? RGP_IDREG_499 { get; set; } // Id del dispositivo che trasmette i dati punto: 499
        /// <summary>
        /// Last point. The point block runs from RGP_IDREG_1 to RGP_IDREG_500 with no gaps, which
        /// is 120 int properties followed by 380 int? properties. Code that walks the points by
        /// number can count on every name from 1 to 500 existing and on no name past 500.
        /// </summary>
        public int? RGP_IDREG_500 { get; set; } // Id del dispositivo che trasmette i dati punto: 500
    }
}
