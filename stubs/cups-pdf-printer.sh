#!/usr/bin/env bash
# Stand-in printer: starts CUPS and adds a virtual PDF printer named PDF (the default printer).
# Printed jobs appear as PDF files in ${CUPS_PDF_OUT:-/tmp/cups-pdf-out}. Needs root and the apt
# packages cups cups-client cups-bsd printer-driver-cups-pdf ghostscript.
set -e
out=${CUPS_PDF_OUT:-/tmp/cups-pdf-out}
mkdir -p "$out"
sed -i "s|^#\?Out .*|Out $out|" /etc/cups/cups-pdf.conf
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q 'is running' && break; sleep 0.1; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
echo "printer PDF ready; output in $out"
