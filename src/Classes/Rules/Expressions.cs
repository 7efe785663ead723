/*
 * Keeps one shared, sorted set of file-mask expressions. The static constructor seeds it with
 * groups of extensions, and it grows whenever a Rule is given an expression. Each entry is a
 * single string whose masks are separated by '|', which Rule.DoAction turns into regex
 * alternatives. The constructor is private, so the set is reached only through Instance, and
 * duplicate entries are dropped on insertion.
 */
namespace Tidiness.Classes.Rules
{
    using System.Collections.Generic;

    /// <summary>
    /// Sorting uses the default string comparer, which is culture-aware, so enumeration yields
    /// entries in that order rather than in the order they were added.
    /// </summary>
    public class Expressions : SortedSet<string>
    {
        /// <summary>
        /// Created once by the static constructor before Instance is first read, and shared by
        /// every caller.
        /// </summary>
        private static Expressions instance;

        static Expressions ()
        {
            // The seeds go through the Add below because instance is typed as Expressions. Each
            // line is one entry; the first, for example, joins video extensions with '|'.
            instance = new Expressions();
            instance.Add("*.avi|*.mp4|*.mkv|*.mov|*.flv|*.mpg|*.wmv|*.webm|*.3gp|*.ogg|*.ogv|*.3g2|*.asf|*.drc|*.m2v|*.m4v|*.mp2|*.mpe|*.mpeg|*.mpv|*.mxf|*.nsv|*.qt|*.rm|*.rmvb|*.roq|*.svi");
            instance.Add("*.blend|*.obj|*.3dmf|*.3dm|*.3ds|*.abc|*.ac|*.an8|*.aoi|*.b3d|*.block|*.c4d|*.cal3d|*.ccp4|*.cfl|*.core3d|*.ctm|*.dae|*.dff|*.dpm|*.dts|*.fact|*.fbx|*.g|*.glm|*.jas|*.lwo|*.lws|*.lxo|*.ma|*.max|*.mb|*.md2|*.md3|*.mesh|*.mm3d|*.mpo|*.mrc|*.nif|*.off|*.ogex|*.ply|*.prc|*.pov|*.rwx|*.sia|*.sib|*.skp|*.sldasm|*.sldprt|*.smd|*.u3d|*.vim|*.vrml97|*.vue|*.vwx|*.wings|*.w3d|*.x|*.x3d|*.z3d");
            instance.Add("*.dll|*.a|*.so");
            instance.Add("*.exe|*.jar|*.apk|*.bat|*.cmd|*.com|*.btm");
            instance.Add("*.gif|*.jpg|*.png|*.ico|*.bmp|*.jpeg|*.tiff|*.pdn|*.psd|*.xcf|*.ase|*.art|*.blp|*.cd5|*.cit|*.cpt|*.cr2|*.cut|*.dds|*.dib|*.djvu|*.exif|*.gpl|*.grf|*.icns|*.iff|*.jng|*.jp2|*.jps|*.lbm|*.miff|*.mng|*.msp|*.nitf|*.ota|*.pbm|*.pc1|*.pc2|*.pc3|*.pcx|*.pgm|*.pi1|*.pi2|*.pi3|*.pict|*.pnm|*.pns|*.ppm|*.psb|*.psp|*.px|*.pxm|*.pxr|*.qfx|*.raw|*.rle|*.sct|*.sgi|*.tga|*.vtf|*.xbm|*.xpm");
            instance.Add("*.html|*.css|*.js|*.php|*.xml|*.java|*.json|*.yml|*.c|*.h|*.hpp|*.hxx|*.cpp|*.cc|*.cxx|*.cbp|*.cs|*.csproj|*.sln|*.xhtml|*.php3|*.php4|*.php5|*.phps|*.inc|*.phtml|*.asp|*.aspx|*.cgi|*.vb|*.vbs|*.ada|*.adb|*.ads|*.ahk|*.applescript|*.as|*.asm|*.au3|*.bas|*.bb|*.bmx|*.cbl|*.clj|*.cls|*.cob|*.coffee|*.d|*.dba|*.dbpro123|*.e|*.ebuild|*.efs|*.el|*.erb|*.f|*.f77|*.f90|*.for|*.frx|*.fth|*.ftn|*.ged|*.gm6|*.gmd|*.gmk|*.gml|*.go|*.hs|*.hta|*.i|*.ibi|*.ici|*.ijs|*.itcl|*.jsfl|*.l|*.lgt|*.lisp|*.lua|*.m|*.m4|*.ml|*.n|*.ncf|*.nut|*.p|*.pas|*.piv|*.pl|*.pm|*.pol|*.pp|*.prg|*.pro|*.ps1|*.ps1xml|*.psc1|*.psd1|*.psm1|*.py|*.pyc|*.pyo|*.r|*.rb|*.rc|*.rc2|*.rdp|*.resx|*.rkt|*.rktl|*.s|*.sce|*.sci|*.scm|*.scpt|*.scptd|*.sd7|*.sdl|*.sh|*.skc|*.skd|*.skf|*.skg|*.ski|*.skk|*.skm|*.sko|*.skq|*.sks|*.skt|*.skz|*.spin|*.stk|*.swg|*.tcl|*.vap|*.vbg|*.vbp|*.vbproj|*.vcproj|*.vdproj|*.vip|*.xq|*.xsl|*.y");
            instance.Add("*.m3u|*.asx|*.pls|*.ram|*.xpl|*.xspf|*.zpl");
            instance.Add("*.mp3|*.wav|*.wma|*.aac|*.amr|*.oga|*.act|*.aiff|*.amf|*.au|*.awb|*.dct|*.dss|*.dvf|*.flac|*.gsm|*.iklax|*.ivs|*.m4a|*.m4p|*.mmf|*.mpc|*.msv|*.opus|*.ra|*.tta|*.vox|*.wv");
            instance.Add("*.pptx|*.ppt|*.pps|*.odp|*.otp|*.pot|*.gslides|*.key|*.pez|*.prz|*.sdd|*.shf|*.show|*.shw|*.slp|*.sspss|*.sti|*.sxi|*.thmx|*.watch");
            instance.Add("*.sql|*.dat|*.db|*.pdb|*.4db|*.4dd|*.4dindy|*.4dindx|*.4dr|*.accdb|*.accde|*.adt|*.apr|*.box|*.chml|*.daf|*.dbf|*.eap|*.fdb|*.fp|*.frm|*.gdb|*.gtable|*.kexi|*.kexic|*.kexis|*.ldb|*.mda|*.mdb|*.adp|*.mde|*.mdf|*.myd|*.myi|*.nsf|*.ntf|*.nv2|*.odb|*.ora|*.pdi|*.pdx|*.rec|*.rel|*.rin|*.sdb|*.sdf|*.udl|*.wadata|*.waindx|*.wamodel|*.wajournal|*.wdb|*.wmdb");
            instance.Add("*.svg|*.cdr|*.cmx|*.3dv|*.awg|*.ai|*.cgm|*.dxf|*.e2d|*.eps|*.fs|*.gbr|*.odg|*.movie|*.renderma|*.scene|*.stl|*.vrml|*.x3|*.sxd|*.v2d|*.vnd|*.wmf|*.emf|*.xar");
            instance.Add("*.ttf|*.eot|*.otf|*.ttc|*.woff|*.abf|*.afm|*.bdf|*.bmf|*.fnt|*.fon|*.mgf|*.pcf|*.postscript|*.pfa|*.pfb|*.pfm|*.fond|*.sfd|*.snf|*.tdf|*.tfm");
            instance.Add("*.txt|*.pdf|*.docx|*.doc|*.odt|*.gdoc|*.log|*.info|*.docm|*.dotx|*.dot|*.odm|*.ott|*.602|*.abw|*.acl|*.afp|*.ami|*.amigaguid|*.ans|*.asc|*.aww|*.ccf|*.cwk|*.dbk|*.epub|*.ezw|*.fdx|*.ftm|*.ftx|*.hwp|*.hwpml|*.lwp|*.mbp|*.md|*.mcw|*.mobi|*.nb|*.nbp|*.omm|*.pages|*.pap|*.pdax|*.radix|*.rtf|*.quox|*.rpt|*.sdw|*.se|*.stw|*.sxw|*.tex|*.trof|*.uof|*.uoml|*.via|*.wpd|*.wps|*.wpt|*.wrd|*.wrf|*.wri|*.xps");
            instance.Add("*.xlsx|*.xls|*.xlsm|*.ods|*.ots|*.gsheet|*.csv|*.tab|*.123|*.ab2|*.ab3|*.aws|*.clf|*.cell|*.ess|*.numbers|*.gnumeric|*.qpw|*.sdc|*.slk|*.stc|*.sxc|*.vc|*.wk1|*.wk3|*.wk4|*.wks|*.wq1|*.xlk|*.xlsb|*.xlr|*.xlt|*.xltm|*.xlw");
            // Masks with two dots, such as *.tar.gz, still work as one mask because DoAction
            // escapes every dot and turns only '*' and '?' into wildcards.
            instance.Add("*.zip|*.rar|*.7z|*.iso|*.tar|*.tar.gz|*.tgz|*.gzip|*.lzip|*.ace|*.adf|*.adz|*.alz|*.arc|*.arj|*.at3|*.b6t|*.ba|*.big|*.bik|*.bin|*.bke|*.bkf|*.bld|*.bzip2|*.c2d|*.c4|*.cab|*.cals|*.ccd|*.cdi|*.cif|*.cue|*.d64|*.daa|*.ddz|*.deb|*.dmg|*.dms|*.doom|*.dpe|*.dsk|*.ecab|*.eea|*.egg|*.gho|*.img|*.ipg|*.lbr|*.lha|*.lqr|*.lzma|*.lzo|*.lzx|*.macbinary|*.mbrwizard|*.mds|*.mdx|*.mpq|*.nrg|*.nth|*.pak|*.parchive|*.portable|*.quake|*.rag|*.rpm|*.sdi|*.sen|*.sit|*.skb|*.tar.xz|*.tb|*.tib|*.uha|*.uue|*.viv|*.vol|*.vsa|*.wax|*.z|*.zoo");
        }

        /// <summary>
        /// Private, so no second set can be made and code outside the class reaches the set only
        /// through Instance.
        /// </summary>
        private Expressions ()
        {
            
        }

        public static Expressions Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Hides SortedSet.Add rather than overriding it, so it runs only when the call is made
        /// through an Expressions reference. A call through SortedSet&lt;string&gt; or
        /// ISet&lt;string&gt; goes straight to the base method. Returns false for an expression
        /// already present and true when it is inserted.
        /// </summary>
        public new bool Add (string expression)
        {
            return Contains(expression) ? false : base.Add(expression);
        }
    }
}
